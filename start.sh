#!/bin/bash
# Starts the site: builds it, installs the client packages, creates the SQLite database from the
# shipped schema and seed when it is absent, and runs fastcgi-mono-server4 behind nginx on
# 127.0.0.1:$PORT (8080 when unset) in the foreground. Ending this script ends both.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
SITE=$ROOT/src/BrariTix
RUN=$ROOT/run
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-$((PORT + 1000))}

PACKAGES="mono-devel mono-fastcgi-server4 nginx-light sqlite3 libmono-system-web-mvc3.0-cil libmono-system-web-razor2.0-cil
  libmono-system-web-webpages2.0-cil libmono-system-web-webpages-razor2.0-cil libmono-microsoft-web-infrastructure1.0-cil
  libmono-sqlite4.0-cil"
if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $PACKAGES >/dev/null
fi

dotnet build "$SITE/BrariTix.csproj" -nologo -v q
(cd "$SITE" && npm install --no-audit --no-fund --silent)

mkdir -p "$SITE/App_Data" "$RUN"
if [ ! -f "$SITE/App_Data/BrariTix.db" ]; then
    cat "$SITE/Database/Schema.sql" "$SITE/Database/Seed.sql" | sqlite3 "$SITE/App_Data/BrariTix.db"
fi

sed -e "s#@SITE@#$SITE#g; s#@RUN@#$RUN#g; s#@PORT@#$PORT#g; s#@FCGI_PORT@#$FCGI_PORT#g; s#@STUBS@#$ROOT/stubs#g; s#@USER@#$(id -un) $(id -gn)#g" \
    "$ROOT/deploy/nginx.conf" > "$RUN/nginx.conf"

fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT &
FCGI=$!
nginx -c "$RUN/nginx.conf" -g 'daemon off;' &
NGINX=$!
trap 'kill $FCGI $NGINX 2>/dev/null || true; wait' EXIT INT TERM
echo "BrariTix: http://127.0.0.1:$PORT/"
wait -n $FCGI $NGINX
