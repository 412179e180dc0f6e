#!/usr/bin/env bash
# Serves examples/Web (build it first) at http://WEB_HOST:WEB_PORT/Web/ (scripts/web.conf): Debian's
# fastcgi-mono-server4 behind Debian's nginx, their files in .web/ of this checkout. Starts them afresh;
# "scripts/web.sh stop" stops them.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
. "$root/scripts/web.conf"
dir="$root/.web"
mkdir -p "$dir/tmp"

[ -f "$dir/nginx.pid" ] && nginx -p "$dir" -c "$dir/nginx.conf" -s stop 2>/dev/null || true
[ -f "$dir/fastcgi.pid" ] && kill "$(cat "$dir/fastcgi.pid")" 2>/dev/null || true
rm -f "$dir/nginx.pid" "$dir/fastcgi.pid"
[ "$1" = "stop" ] && exit 0

cat > "$dir/nginx.conf" <<CONF
worker_processes 1;
pid $dir/nginx.pid;
error_log $dir/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $dir/access.log;
    client_body_temp_path $dir/tmp;
    fastcgi_temp_path $dir/tmp;
    proxy_temp_path $dir/tmp;
    uwsgi_temp_path $dir/tmp;
    scgi_temp_path $dir/tmp;
    server {
        listen $WEB_HOST:$WEB_PORT;
        root $root/examples;
        location /Web/ {
            fastcgi_index Login.aspx;
            fastcgi_pass $WEB_HOST:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF

nohup fastcgi-mono-server4 /applications=/Web:"$root/examples/Web/" /socket=tcp:"$WEB_HOST:$FASTCGI_PORT" \
    /logfile="$dir/fastcgi.log" /loglevels=Standard >"$dir/fastcgi.out" 2>&1 &
echo $! > "$dir/fastcgi.pid"
nginx -p "$dir" -c "$dir/nginx.conf" -e "$dir/nginx-error.log"

for i in $(seq 60); do
    case $(curl -s -o /dev/null -w '%{http_code}' "http://$WEB_HOST:$WEB_PORT/Web/Login.aspx") in 000|502) ;; *) break ;; esac
    sleep 1
done
echo "The web example is served at http://$WEB_HOST:$WEB_PORT/Web/Login.aspx"
