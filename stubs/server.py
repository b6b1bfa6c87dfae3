"""Stands in for the back-end server that the library in src/ calls: the endpoints that
../shared/stand-in-api.md sets out, over HTTPS on localhost port 443, with their state in memory,
loaded at start from data.json. Python 3's standard library only. Started by start.sh."""
import base64
import datetime
import json
import os
import secrets
import ssl
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qsl

HERE = os.path.dirname(os.path.abspath(__file__))
TIME_FORMAT = '%Y-%m-%d %H:%M:%S'
with open(os.path.join(HERE, 'data.json'), encoding='utf-8') as data_file:
    DATA = json.load(data_file)


def now():
    return datetime.datetime.now().strftime(TIME_FORMAT)


def newest_first(entries):
    return sorted(entries, key=lambda entry: entry['time'], reverse=True)


def dated(entries):
    """Turns each entry's days_ago into its time."""
    start = datetime.datetime.now()
    return newest_first([dict({k: v for k, v in e.items() if k != 'days_ago'},
                              time=(start - datetime.timedelta(days=e['days_ago'])).strftime(TIME_FORMAT))
                         for e in entries])


SERVERS = [dict(server) for server in DATA['servers']]
WARNINGS = dated(DATA['warnings'])
LOGS = dated(DATA['logs'])
NOTICES = newest_first(DATA['notices'])
BULLETINS = newest_first(DATA['bulletins'])
SESSIONS = []


def ok(**values):
    return dict(q_result='1', **values)


def fail(code):
    return {'q_result': '0', 'e_code': code}


def page(entries, form):
    size, number = int(form.get('pageNum', '10')), int(form.get('page', '1'))
    return ok(total=str(len(entries)), data=entries[(number - 1) * size:number * size])


def today(entries):
    return [e for e in entries if e['time'].startswith(datetime.date.today().isoformat())]


def log(user_name, action):
    LOGS.insert(0, {'user_name': user_name, 'action': action, 'time': now()})


def new_tokens():
    return {'access_token': secrets.token_hex(16), 'refresh_token': secrets.token_hex(16)}


def login(form, _):
    user = next((u for u in DATA['users']
                 if u['name'] == form.get('user_name') and u['password'] == form.get('user_pwd')), None)
    if user is None:
        return fail('1001')
    # client_detail is ApiHelper.Base64_En of JSON members without their braces.
    text = form.get('client_detail', '').replace('_', '/').replace('-', '+').replace('`', '=')
    detail = json.loads('{' + base64.b64decode(text).decode('utf-8') + '}')
    session = dict(user_name=user['name'], hostname=detail.get('hostname', ''), login_time=now(),
                   client_id=secrets.token_hex(8), client_secret=secrets.token_hex(16), **new_tokens())
    SESSIONS.append(session)
    log(user['name'], 'login')
    return ok(api_version=DATA['api_version'],
              **{k: session[k] for k in ('client_id', 'client_secret', 'access_token', 'refresh_token')})


def refresh_token(form, _):
    session = next((s for s in SESSIONS
                    if all(s[k] == form.get(k) for k in ('client_id', 'client_secret', 'refresh_token'))), None)
    if session is None:
        return fail('1002')
    session.update(new_tokens())
    return ok(access_token=session['access_token'], refresh_token=session['refresh_token'],
              api_version=DATA['api_version'])


def keep_active(form, session):
    session['active_time'] = now()
    return ok()


def active_users(form, _):
    users = [{k: s[k] for k in ('user_name', 'hostname', 'login_time')} for s in SESSIONS]
    return ok(total=str(len(users)), data=users)


def new_messages(form, _):
    build = DATA['build']
    return ok(notices=NOTICES[:int(form['n_size'])], bulletins=BULLETINS[:int(form['b_size'])],
              build=build, update='1' if int(build) > int(form['build']) else '0')


def set_alias(form, _):
    server = next((s for s in SERVERS if s['server_id'] == form.get('server_id')), None)
    if server is None:
        return fail('2001')
    server['alias'] = form.get('alias', '')
    log(form.get('user_id', ''), 'alias')
    return ok()


ROUTES = {
    ('POST', 'a/users/login'): login,
    ('POST', 'a/users/refreshtoken'): refresh_token,
    ('GET', 'oa/user/active'): keep_active,
    ('POST', 'a/users/active'): active_users,
    ('POST', 'a/users/getnew'): new_messages,
    ('POST', 'oa/servers/list'): lambda form, _: page(SERVERS, form),
    ('POST', 'oa/servers/alias'): set_alias,
    ('POST', 'oa/warns/all'): lambda form, _: page(WARNINGS, form),
    ('POST', 'oa/warns/count'): lambda form, _: ok(count=str(len(WARNINGS))),
    ('POST', 'oa/analysis/tproall'): lambda form, _: page(today(LOGS), form),
    ('POST', 'oa/analysis/tpro'): lambda form, s: page([e for e in today(LOGS) if e['user_name'] == s['user_name']], form),
    ('POST', 'oa/analysis/apro'): lambda form, _: page(LOGS, form),
    ('POST', 'oa/analysis/twarn'): lambda form, _: page(today(WARNINGS), form),
    ('POST', 'oa/analysis/servers'): lambda form, _: ok(count=str(len(SERVERS))),
}
WITHOUT_TOKEN = {login, refresh_token, active_users}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path, _, query = self.path.lstrip('/').partition('?')
        if path.startswith('image/'):
            self.send_image(os.path.basename(path))
        else:
            self.answer(path, query)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0)).decode('utf-8')
        self.answer(self.path.lstrip('/'), body)

    def answer(self, path, fields):
        """fields come as k1=v1&k2=v2, the values URL-encoded."""
        route = ROUTES.get((self.command, path))
        if route is None:
            return self.send(404, b'', 'text/plain')
        form = dict(parse_qsl(fields, keep_blank_values=True))
        session = next((s for s in SESSIONS if s['access_token'] == form.get('access_token')), None)
        reply = route(form, session) if session or route in WITHOUT_TOKEN else fail('3002')
        self.send(200, json.dumps(reply, ensure_ascii=False).encode('utf-8'), 'application/json; charset=utf-8')

    def send_image(self, name):
        file_name = os.path.join(HERE, 'image', name)
        if not os.path.isfile(file_name):
            return self.send(404, b'', 'text/plain')
        with open(file_name, 'rb') as image:
            self.send(200, image.read(), 'image/png')

    def send(self, status, body, content_type):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == '__main__':
    server = HTTPServer(('127.0.0.1', 443), Handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(os.path.join(HERE, 'tls', 'cert.pem'), os.path.join(HERE, 'tls', 'key.pem'))
    server.socket = context.wrap_socket(server.socket, server_side=True)
    server.serve_forever()
