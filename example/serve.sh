#!/usr/bin/env bash
# Builds the example site and serves it on http://127.0.0.1:${PORT:-8080}/ with Debian's nginx and
# fastcgi-mono-server4 on the next port (run files in a temp folder); Ctrl-C stops both.
set -euo pipefail
site="$(cd "$(dirname "$0")" && pwd)"
port="${PORT:-8080}"
run="$(mktemp -d)"
dotnet build "$site/Example.csproj" -c Release -nologo -v q
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log $run/access.log;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$((port+1));
    }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null' EXIT
# The component's log (trace) goes to the server's error output.
cd "$site"
MONO_TRACE_LISTENER=Console.Error fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port+1)) &
nginx -e "$run/error.log" -c "$run/nginx.conf" -g 'daemon off;' &
echo "Serving $site on http://127.0.0.1:$port/"
wait
