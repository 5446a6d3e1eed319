#!/bin/bash
# 启动站点：编译，起 SQL Server 替身、fastcgi-mono-server4 和前面的 nginx，直到被停止
# 可从外面设：PORT（网页）、FCGI_PORT、DB（SQLite 文件）；替身的端口取自 web.config
cd "$(dirname "$0")"
SITE=$PWD/src
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
DB=${DB:-$PWD/sysbase.db}
SQL_PORT=$(grep -o '127.0.0.1,[0-9]*' $SITE/web.config | cut -d, -f2)
RUN=$(mktemp -d)
chmod 755 $RUN
trap 'kill $(jobs -p) 2>/dev/null; rm -rf $RUN' EXIT
trap exit INT TERM
dotnet build -v q $SITE || exit 1
mcs -r:System.Data -r:Mono.Data.Sqlite -out:$RUN/sqlServerStub.exe stubs/sqlServerStub.cs || exit 1
mono $RUN/sqlServerStub.exe "$DB" $SITE/App_Data/SysParam.sql $SQL_PORT &
fastcgi-mono-server4 /applications=/:$SITE /socket=tcp:127.0.0.1:$FCGI_PORT &
cat > $RUN/nginx.conf <<EOF
daemon off;
pid $RUN/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    client_max_body_size 4m;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
EOF
nginx -c $RUN/nginx.conf -p $RUN &
echo "http://127.0.0.1:$PORT/BRADELOR_BaseData_loginCarouselImages.aspx"
wait
