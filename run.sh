#!/usr/bin/env bash
# Spustí ZenmeTix: sestaví web, když je potřeba, a obslouží ho přes fastcgi-mono-server4 za nginx na 127.0.0.1.
#   PORT           port webu (výchozí 8080); FastCGI běží na PORT+1000
#   ZENMETIX_DATA  složka s databází (výchozí src/App_Data)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${PORT:-8080}
fastcgi_port=$((port + 1000))
site="$here/src"
run_dir="$here/.run/$port"
export ZENMETIX_DATA=${ZENMETIX_DATA:-$site/App_Data}
# Mono překládá stránky do dočasné složky odvozené z cesty webu: každý běh má svou
export TMPDIR="$run_dir/tmp"
mkdir -p "$TMPDIR" "$ZENMETIX_DATA"

if [ ! -f "$site/bin/ZenmeTix.dll" ] || [ -n "$(find "$site" "$here/stubs" \( -name '*.cs' -o -name '*.csproj' -o -name '*.resx' \) -newer "$site/bin/ZenmeTix.dll" -not -path '*/obj/*' | head -n 1)" ]; then
    dotnet build "$site/ZenmeTix.csproj" -nologo -v quiet
fi

cat > "$run_dir/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $run_dir/nginx.pid;
error_log $run_dir/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $run_dir/body;
    fastcgi_temp_path $run_dir/fastcgi;
    client_max_body_size 10m;
    include /etc/nginx/mime.types;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            fastcgi_pass 127.0.0.1:$fastcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF

fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:$fastcgi_port &
fastcgi_pid=$!
nginx -c "$run_dir/nginx.conf" &
nginx_pid=$!
trap 'kill $nginx_pid $fastcgi_pid 2>/dev/null || true' EXIT
trap 'exit 0' INT TERM
echo "ZenmeTix běží na http://127.0.0.1:$port/"
wait -n $fastcgi_pid $nginx_pid
