#!/usr/bin/env bash
# Builds the pages and serves them at http://127.0.0.1:PORT/_layouts/ (PORT is 8080 when none is given):
# fastcgi-mono-server4 runs the LAYOUTS folder as the application /_layouts, behind nginx.
# It stays in the foreground; stopping it stops both servers.
set -e
cd "$(dirname "$0")"
port=${1:-8080}
root=$PWD/src/MOSS.CustomAdminPages.EventHandlers/LAYOUTS
dotnet build src/MOSS.CustomAdminPages.EventHandlers -nologo -v q
tmp=$(mktemp -d)
cat > "$tmp/nginx.conf" <<CONF
user $(id -un) $(id -gn);
daemon off;
pid $tmp/nginx.pid;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $root;
        location /_layouts/ {
            fastcgi_pass unix:$tmp/fastcgi.sock;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/_layouts:"$root" /socket=unix /filename="$tmp/fastcgi.sock" &
fastcgi=$!
nginx -p "$tmp" -c "$tmp/nginx.conf" -e "$tmp/error.log" &
nginx=$!
trap 'kill $fastcgi $nginx 2>/dev/null; rm -rf "$tmp"' EXIT
trap 'exit 0' INT TERM
wait -n
