#!/usr/bin/env bash
# Builds and starts the site on https://localhost/ behind nginx, with the SMTP and Configurator
# stand-ins. ./run.sh stays in the foreground until interrupted; ./run.sh test starts the same,
# runs the tests and stops, with the tests' exit status. Everything it writes goes to run/.
set -euo pipefail
cd "$(dirname "$0")"
top=$PWD
run=$top/run

# Settings of the start (the Configurator's values and the SMTP stand-in's login).
export GALLENEX_SMTP_SERVER=${GALLENEX_SMTP_SERVER:-localhost}
export GALLENEX_SMTP_USER=${GALLENEX_SMTP_USER:-alerts}
export GALLENEX_SMTP_PASSWORD=${GALLENEX_SMTP_PASSWORD:-Alerts-Pass-1}
export GALLENEX_PSKEY=${GALLENEX_PSKEY:-gallenex-local-key}
export GALLENEX_FROM=${GALLENEX_FROM:-organisers@localhost}
export GALLENEX_DISPLAY_NAME=${GALLENEX_DISPLAY_NAME:-GALLENEX Organisers}
export GALLENEX_MAILDIR=$run/mail
fastcgi_port=${GALLENEX_FASTCGI_PORT:-9000}

missing=()
for p in mono-devel mono-fastcgi-server4 nginx-light openssl ca-certificates-mono python3-aiosmtpd libsqlite3-0 curl; do
    dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

dotnet build src/gallenex.csproj -nologo -v q

rm -rf "$run"
mkdir -p "$run/nginx" "$run/xdg" "$run/registry"
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=localhost \
    -addext subjectAltName=DNS:localhost -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
export XDG_CONFIG_HOME=$run/xdg MONO_REGISTRY_PATH=$run/registry
cert-sync --quiet --user "$run/cert.pem"
/usr/bin/python3 stubs/configurator.py

cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/nginx/body;
    proxy_temp_path $run/nginx/proxy;
    fastcgi_temp_path $run/nginx/fastcgi;
    uwsgi_temp_path $run/nginx/uwsgi;
    scgi_temp_path $run/nginx/scgi;
    server {
        listen 127.0.0.1:80;
        listen 127.0.0.1:443 ssl;
        server_name localhost;
        ssl_certificate $run/cert.pem;
        ssl_certificate_key $run/key.pem;
        root $top/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_index Default.aspx;
            fastcgi_pass 127.0.0.1:$fastcgi_port;
        }
    }
}
CONF

stop() {
    trap - EXIT INT TERM
    kill $(jobs -p) 2>/dev/null || true
    wait 2>/dev/null || true
}
trap stop EXIT
trap 'exit 130' INT TERM

/usr/bin/python3 stubs/smtpserver.py "$run/cert.pem" "$run/key.pem" "$run/mail" >"$run/smtp.log" 2>&1 &
fastcgi-mono-server4 /applications=/:"$top/src" /socket=tcp:127.0.0.1:$fastcgi_port >"$run/fastcgi.log" 2>&1 &
nginx -c "$run/nginx.conf" -p "$run" -e "$run/nginx-error.log" &

for i in $(seq 120); do
    [ "$(curl -sk -o /dev/null -w '%{http_code}' https://localhost/)" = 200 ] && break
    sleep 1
done
echo "Serving https://localhost/ (log: /usr/share\\GALLENEX\\gallenex.log, mail: $run/mail)"

if [ "${1:-}" = test ]; then
    set +e
    dotnet test tests -nologo
    exit $?
fi
wait
