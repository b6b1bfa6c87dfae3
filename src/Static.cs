/*
 * Holds the program's fixed paths and HTTP constants; the first use of Path creates the image
 * folder under the start directory.
 */
using System;
using System.IO;

namespace Static.Main
{
    /// <summary>
    /// 程序路径：app_root为程序启动目录，首次使用时建立其下的image目录（RequestImage保存图片处）
    /// </summary>
    class Path
    {
        public static readonly string app_root = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string path_config_update = System.IO.Path.Combine(app_root, "config", "update.xml");

        static Path()
        {
            // CreateDirectory does nothing when the folder already exists, so repeated starts
            // leave it as it is.
            Directory.CreateDirectory(System.IO.Path.Combine(app_root, "image"));
        }
    }

    /// <summary>
    /// Http请求参数
    /// </summary>
    class HttpParameter
    {
        public const string httpsDefaultPort = "443";
    }
}
