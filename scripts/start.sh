#!/bin/bash
# Builds MelraDex.RapidApi and serves src/ on 127.0.0.1:PORT (nginx in front of fastcgi-mono-server4)
# until it is stopped (Ctrl-C or SIGTERM). Logs go to .run/.
set -e
PORT=${1:?usage: scripts/start.sh PORT}
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.run"
bash "$ROOT/scripts/setup-db.sh"
dotnet build "$ROOT/src" -nologo -v q
mkdir -p "$RUN/tmp"
rm -f "$RUN/fastcgi.socket"
cat > "$RUN/nginx.conf" <<EOF
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
daemon off;
events {}
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/tmp;
    fastcgi_temp_path $RUN/tmp;
    proxy_temp_path $RUN/tmp;
    uwsgi_temp_path $RUN/tmp;
    scgi_temp_path $RUN/tmp;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass unix:$RUN/fastcgi.socket;
        }
    }
}
EOF
MONO_IOMAP=all TMPDIR="$RUN/tmp" fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=unix:"$RUN/fastcgi.socket" >"$RUN/fastcgi.log" 2>&1 &
nginx -c "$RUN/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
echo "MelraDex.RapidApi on http://127.0.0.1:$PORT/"
wait -n
