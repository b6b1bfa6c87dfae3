/*
 * Declares an empty class.
 */
namespace Sellaro.WebAPI
{
    public class Users
    {
    }
}
