#!/usr/bin/env bash
# Local WebDAV server for the WebDavExplorer sample: a private Apache (mod_dav) on 127.0.0.1 with Basic
# authentication and a fresh, seeded data folder at /dav. Prints WEBDAV_SERVER, WEBDAV_LOGIN and
# WEBDAV_PASSWORD on stdout, for: eval "$(bash webdav-server.sh)". "webdav-server.sh stop" stops it.
set -euo pipefail
umask 022
S=${WEBDAV_DIR:-/tmp/webdav-explorer}
PORT=${WEBDAV_PORT:-8085}
LOGIN=demo-account
PASSWORD=demo-password
M=/usr/lib/apache2/modules

stop() {
	if [ -f "$S/httpd.pid" ]; then
		pid=$(cat "$S/httpd.pid")
		kill "$pid" 2>/dev/null || true
		for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
		rm -f "$S/httpd.pid"
	fi
}

stop
[ "${1:-}" = stop ] && exit 0

if [ ! -x /usr/sbin/apache2 ] || ! command -v htpasswd >/dev/null; then
	apt-get install -y apache2 apache2-utils >&2 || { apt-get update >&2 && apt-get install -y apache2 apache2-utils >&2; }
fi

mkdir -p "$S"
rm -rf "$S/data" "$S/lock" "$S/run"
mkdir -p "$S/data/Photos" "$S/data/Documents" "$S/lock" "$S/run"
echo "Welcome to the WebDAV Explorer sample server." >"$S/data/readme.txt"
echo "Notes kept on the server." >"$S/data/Documents/notes.txt"
printf 'P3\n1 1\n255\n0 128 255\n' >"$S/data/Photos/pixel.ppm"
chown -R www-data:www-data "$S/data" "$S/lock"
htpasswd -bc "$S/htpasswd" "$LOGIN" "$PASSWORD" 2>/dev/null

cat >"$S/httpd.conf" <<EOF
ServerName 127.0.0.1
Listen 127.0.0.1:$PORT
PidFile $S/httpd.pid
ErrorLog $S/error.log
DefaultRuntimeDir $S/run
User www-data
Group www-data
LoadModule mpm_event_module $M/mod_mpm_event.so
LoadModule authz_core_module $M/mod_authz_core.so
LoadModule authn_core_module $M/mod_authn_core.so
LoadModule authn_file_module $M/mod_authn_file.so
LoadModule authz_user_module $M/mod_authz_user.so
LoadModule auth_basic_module $M/mod_auth_basic.so
LoadModule alias_module $M/mod_alias.so
LoadModule dav_module $M/mod_dav.so
LoadModule dav_fs_module $M/mod_dav_fs.so
DavLockDB $S/lock/DavLock
Alias /dav $S/data
<Directory $S/data>
	Dav On
	AuthType Basic
	AuthName "WebDAV Explorer"
	AuthUserFile $S/htpasswd
	Require valid-user
</Directory>
EOF

/usr/sbin/apache2 -f "$S/httpd.conf" -k start >&2
for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.1; done
(exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null || { cat "$S/error.log" >&2; exit 1; }
echo "WEBDAV_SERVER=http://127.0.0.1:$PORT/dav"
echo "WEBDAV_LOGIN=$LOGIN"
echo "WEBDAV_PASSWORD=$PASSWORD"
