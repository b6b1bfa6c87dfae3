#!/usr/bin/env bash
# Starts the stand-in for the back-end server (stubs/server.py) on https://localhost:443/,
# with a self-signed certificate for localhost that Mono is made to trust.
set -e
cd "$(dirname "$0")"
if [ ! -f tls/key.pem ] || [ ! -f tls/cert.pem ]; then
  mkdir -p tls
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj /CN=localhost \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -keyout tls/key.pem -out tls/cert.pem 2>/dev/null
fi
# cert-sync makes this certificate the user's one trusted list. When it replaces an older one of the same
# subject, its pass over Mono's BTLS store removes the new file too (the name is the subject's hash),
# so a second pass is run to put it back.
cert-sync --user tls/cert.pem >/dev/null
cert-sync --user tls/cert.pem >/dev/null
if [ -f server.pid ]; then
  old=$(cat server.pid)
  kill "$old" 2>/dev/null || true
  while kill -0 "$old" 2>/dev/null; do sleep 0.1; done
fi
python3 server.py >server.log 2>&1 &
echo $! > server.pid
for _ in $(seq 100); do
  if (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null; then exit 0; fi
  sleep 0.1
done
echo "the stand-in did not answer on port 443; see stubs/server.log" >&2
exit 1
