#!/usr/bin/env bash
# Starts a local FTPS server (vsftpd, explicit TLS) on 127.0.0.1 for the SLFtpConnectionSSL tests.
# Source it (". tests/ftp/start-ftps.sh"): it exports FTPS_TEST_PORT, FTPS_TEST_USER,
# FTPS_TEST_PASSWORD, FTPS_TEST_DIR (the user's folder on disk) and FTPS_TEST_PID (stop with kill).
# Needs root (adds the test user); installs vsftpd when it is missing.

if ! command -v vsftpd >/dev/null 2>&1 && [ ! -x /usr/sbin/vsftpd ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq vsftpd openssl </dev/null
fi

ftps_base="$(mktemp -d /tmp/ftps.XXXXXX)"
ftps_user=slftptest
ftps_pass="$(openssl rand -hex 12)"
ftps_port="$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1]); s.close()')"

chmod 755 "$ftps_base"
mkdir -p "$ftps_base/root" /var/run/vsftpd/empty
if id "$ftps_user" >/dev/null 2>&1; then usermod -d "$ftps_base/root" "$ftps_user"
else useradd -M -d "$ftps_base/root" -s /bin/bash "$ftps_user"; fi
echo "$ftps_user:$ftps_pass" | chpasswd
chown "$ftps_user" "$ftps_base/root"

# Self-signed certificate made here. On Windows the class accepts any certificate on FTP
# connections (the callback's sender is the FtpWebRequest); Mono hands the host name instead, so
# the certificate goes into Mono's user trust store (the file name is its subject hash; a later
# run replaces it).
openssl req -x509 -newkey rsa:2048 -nodes -days 1 -subj "/CN=127.0.0.1" \
  -addext "subjectAltName=IP:127.0.0.1" \
  -keyout "$ftps_base/key.pem" -out "$ftps_base/cert.pem" >/dev/null 2>&1
mono_trust="${HOME:-/root}/.config/.mono/new-certs/Trust"
mkdir -p "$mono_trust"
cp "$ftps_base/cert.pem" "$mono_trust/$(openssl x509 -hash -noout -in "$ftps_base/cert.pem").0"

cat > "$ftps_base/vsftpd.conf" <<CONF
listen=YES
listen_ipv6=NO
listen_address=127.0.0.1
listen_port=$ftps_port
background=NO
anonymous_enable=NO
local_enable=YES
write_enable=YES
local_umask=022
local_root=$ftps_base/root
pam_service_name=vsftpd
secure_chroot_dir=/var/run/vsftpd/empty
seccomp_sandbox=NO
isolate=NO
isolate_network=NO
pasv_enable=YES
pasv_address=127.0.0.1
ssl_enable=YES
ssl_tlsv1=YES
ssl_ciphers=HIGH
force_local_logins_ssl=YES
force_local_data_ssl=YES
require_ssl_reuse=NO
strict_ssl_read_eof=NO
rsa_cert_file=$ftps_base/cert.pem
rsa_private_key_file=$ftps_base/key.pem
vsftpd_log_file=$ftps_base/vsftpd.log
CONF

/usr/sbin/vsftpd "$ftps_base/vsftpd.conf" &
FTPS_TEST_PID=$!
for _ in $(seq 50); do
  (exec 3<>"/dev/tcp/127.0.0.1/$ftps_port") 2>/dev/null && break
  sleep 0.1
done

export FTPS_TEST_PORT="$ftps_port" FTPS_TEST_USER="$ftps_user" FTPS_TEST_PASSWORD="$ftps_pass" \
  FTPS_TEST_DIR="$ftps_base/root" FTPS_TEST_PID
echo "FTPS test server on 127.0.0.1:$ftps_port (pid $FTPS_TEST_PID), folder $ftps_base/root"
