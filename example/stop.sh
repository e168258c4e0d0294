#!/usr/bin/env bash
# Stops the example site that example/start.sh started for the same PORT (default 8080).
# The databases keep running (example/db.sh stop stops them).
set -uo pipefail
PORT=${PORT:-8080}
RUN=${RUN_DIR:-/tmp/obrivia-example-$PORT}
if [ -f "$RUN/nginx.pid" ]; then
  kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
  rm -f "$RUN/nginx.pid"
fi
if [ -f "$RUN/fastcgi.pid" ]; then
  pid=$(cat "$RUN/fastcgi.pid")
  # only the server that start.sh started (the pid may have been given to another process since)
  grep -q fastcgi-mono-server4 "/proc/$pid/cmdline" 2>/dev/null || pid=
  [ -n "$pid" ] && kill "$pid" 2>/dev/null
  for i in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
  [ -n "$pid" ] && kill -9 "$pid" 2>/dev/null
  rm -f "$RUN/fastcgi.pid"
fi
exit 0
