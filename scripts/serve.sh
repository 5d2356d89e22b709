#!/bin/bash
# Serves the app at http://127.0.0.1:8080 (nginx in front of fastcgi-mono-server4) and starts the SSO stand-in
# at the port of the appSetting ssourl. Ctrl+C stops them all.
cd "$(dirname "$0")/.."
SRC=$PWD/src
RUN=$(mktemp -d)
SSOPORT=$(grep -oP 'key="ssourl" value="http://127.0.0.1:\K[0-9]+' src/Web.config)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$RUN"' EXIT

python3 stubs/sso/server.py "$SSOPORT" &
fastcgi-mono-server4 /applications=/:"$SRC" /socket=tcp:127.0.0.1:9000 &
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log off;
    client_body_temp_path $RUN;
    fastcgi_temp_path $RUN;
    server {
        listen 127.0.0.1:8080;
        root $SRC;
        location /Content/ {}
        location /Scripts/ {}
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -p "$RUN" -c "$RUN/nginx.conf" &
echo "Agent: http://127.0.0.1:8080/Login"
wait
