#!/usr/bin/env bash
# Starts the example site: builds it (unless NO_BUILD=1), starts the databases and loads the schema
# (db.sh), then fastcgi-mono-server4 and nginx on 127.0.0.1:${PORT:-8080}; prints the URL.
# usage: example/start.sh        (example/stop.sh stops it; the same PORT selects the same site)
set -euo pipefail
EX=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1000))}
RUN=${RUN_DIR:-/tmp/obrivia-example-$PORT}
export MONO_IOMAP=all

mkdir -p "$RUN"
if [ "${NO_BUILD:-0}" != 1 ]; then
  dotnet build "$EX/example.csproj" -nologo > "$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }
fi
[ -f "$EX/bin/example.dll" ] || { echo "example/bin/example.dll is missing: build example/example.csproj first" >&2; exit 1; }

bash "$EX/db.sh" start

PORT=$PORT FCGI_PORT=$FCGI_PORT RUN_DIR=$RUN bash "$EX/stop.sh" >/dev/null 2>&1 || true

setsid fastcgi-mono-server4 /applications=/:"$EX" /socket=tcp:127.0.0.1:$FCGI_PORT \
  /logfile="$RUN/fastcgi.log" /loglevels=Standard </dev/null >"$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

MONO="fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO \"\";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;"
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
  include /etc/nginx/mime.types;
  default_type application/octet-stream;
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/body;
  fastcgi_temp_path $RUN/fastcgi;
  proxy_temp_path $RUN/proxy;
  scgi_temp_path $RUN/scgi;
  uwsgi_temp_path $RUN/uwsgi;
  client_max_body_size 100m;
  server {
    listen 127.0.0.1:$PORT;
    root $EX;
    # The site's sources, settings and binaries are ASP.NET's to refuse, never served as files.
    location ~ ^/(bin|obj|src|component|App_Code|App_Data)/ {
      $MONO
    }
    location ~* \.(config|asax|cs|csproj|sql|sh|dll|pdb)\$ {
      $MONO
    }
    # Web services (.asmx: their code is compiled and answered by ASP.NET).
    location ~* \.asmx\$ {
      $MONO
    }
    location = /favicon.ico {
      try_files \$uri =404;
    }
    # Files that exist (styles, scripts, images, temp downloads) are served by nginx; the rest is the application.
    location / {
      try_files \$uri @mono;
    }
    location @mono {
      $MONO
    }
  }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN"

# Wait until nginx answers and the application has started (the first request compiles Global.asax).
for i in $(seq 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/Global.asax" || true)
  case "$code" in 000|502|504) sleep 1 ;; *) break ;; esac
done
case "$code" in
  000|502|504) echo "the site did not answer on http://127.0.0.1:$PORT/ (see $RUN/*.log)" >&2; exit 1 ;;
  403) ;;
  *) echo "warning: the application answered $code while starting (see $RUN/*.log)" >&2 ;;
esac
echo "http://127.0.0.1:$PORT/"
