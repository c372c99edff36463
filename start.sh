#!/bin/bash
# Starts the program: the SQL Server stand-in, fastcgi-mono-server4 with the SharePoint host site
# at / and the report parts at /Issues, /Tasks, /Risks and /Charts, and nginx in front of it on
# 127.0.0.1:$PORT (8080 unless set; FastCGI on the next port). SHAREPOINT_CONTENT names the
# SharePoint content file (the sample unless set). Ctrl-C, or ending this script, stops them all.
cd "$(dirname "$0")" || exit 1
root=$PWD
port=${PORT:-8080}
export SHAREPOINT_CONTENT=${SHAREPOINT_CONTENT:-$root/stubs/SharePoint/sample.xml}
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM

dotnet stubs/SqlServer/bin/SqlServer.dll Database/BelroVik.sql 14330 &
fastcgi-mono-server4 --socket=tcp:127.0.0.1:$((port + 1)) \
    --applications=/:$root/stubs/SharePoint/site,/Issues:$root/001_part/src,/Tasks:$root/003_part/src,/Risks:$root/004_part/src,/Charts:$root/005_part/src &
cat > "$run/nginx.conf" <<NGINX
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run;
    server {
        listen 127.0.0.1:$port;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_index default.aspx;
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
NGINX
nginx -p "$run" -c "$run/nginx.conf" -g 'daemon off;' &
echo "Project office: http://127.0.0.1:$port/"
wait -n
