#!/bin/bash
# The peers that the file-transfer and push tests talk to, all on 127.0.0.1 (run as root):
#   FTP  : Debian's vsftpd on port 2121, user stubftp / password stubpw (home /home/stubftp)
#   SFTP : Debian's OpenSSH sshd on port 2222, same user; password login, or the RSA key
#          DIR/id_rsa (PEM, passphrase keypw). SSH.NET 2020.0.2 signs with ssh-rsa (SHA-1) only and,
#          under Mono, can't use ECDSA keys, so sshd is told to accept ssh-rsa.
#          Its host key is ed25519, the one host-key kind both sides share.
#   APNs : certificates for stubs.PushServiceStandIn.StartApns: DIR/apns-server.pfx (CN=localhost,
#          trusted for Mono with cert-sync, so IDNotification.ApnsHost = "localhost" validates) and
#          the client certificate DIR/apns-client.pfx for IDNotification.CertificatePath; both with
#          password pw, in the legacy PKCS#12 form that Mono can read.
# Needs: apt-get install vsftpd openssh-server openssl (and libreoffice-writer-nogui,
# libreoffice-calc-nogui for FileMangler.OORtfToPdf; mono-complete brings cert-sync).
# Usage: stubs/peers.sh start DIR   |   stubs/peers.sh stop DIR
set -e
cmd=${1:?start or stop}; dir=${2:?state folder}
mkdir -p "$dir"; dir=$(cd "$dir" && pwd)

if [ "$cmd" = stop ]; then
  for p in vsftpd sshd; do
    [ -f "$dir/$p.pid" ] && kill "$(cat "$dir/$p.pid")" 2>/dev/null || true
    rm -f "$dir/$p.pid"
  done
  exit 0
fi

id stubftp >/dev/null 2>&1 || useradd -m -s /bin/bash stubftp
echo stubftp:stubpw | chpasswd
mkdir -p /var/run/vsftpd/empty /run/sshd

cat > "$dir/vsftpd.conf" <<EOF
listen=YES
listen_ipv6=NO
listen_address=127.0.0.1
listen_port=2121
anonymous_enable=NO
local_enable=YES
write_enable=YES
local_umask=022
pasv_enable=YES
pasv_address=127.0.0.1
pasv_min_port=30000
pasv_max_port=30100
secure_chroot_dir=/var/run/vsftpd/empty
pam_service_name=vsftpd
seccomp_sandbox=NO
background=NO
EOF
vsftpd "$dir/vsftpd.conf" > "$dir/vsftpd.log" 2>&1 &
echo $! > "$dir/vsftpd.pid"

[ -f "$dir/id_rsa" ] || ssh-keygen -q -t rsa -b 2048 -m PEM -N keypw -f "$dir/id_rsa"
install -d -o stubftp -m 700 /home/stubftp/.ssh
install -o stubftp -m 600 "$dir/id_rsa.pub" /home/stubftp/.ssh/authorized_keys
[ -f "$dir/ssh_host_ed25519_key" ] || ssh-keygen -q -t ed25519 -N "" -f "$dir/ssh_host_ed25519_key"
/usr/sbin/sshd -D -p 2222 -h "$dir/ssh_host_ed25519_key" -o ListenAddress=127.0.0.1 -o PasswordAuthentication=yes \
  -o PubkeyAcceptedAlgorithms=+ssh-rsa -o PidFile=none > "$dir/sshd.log" 2>&1 &
echo $! > "$dir/sshd.pid"

if [ ! -f "$dir/apns-server.pfx" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$dir/apns-server.key" -out "$dir/apns-server.crt" -days 30 \
    -subj "/CN=localhost" -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" 2>/dev/null
  openssl pkcs12 -export -legacy -out "$dir/apns-server.pfx" -inkey "$dir/apns-server.key" -in "$dir/apns-server.crt" -passout pass:pw
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$dir/apns-client.key" -out "$dir/apns-client.crt" -days 30 -subj "/CN=pushclient" 2>/dev/null
  openssl pkcs12 -export -legacy -out "$dir/apns-client.pfx" -inkey "$dir/apns-client.key" -in "$dir/apns-client.crt" -passout pass:pw
fi
# Mono keeps one trusted certificate a subject: drop an earlier CN=localhost before trusting this one.
rm -f ~/.config/.mono/new-certs/Trust/$(openssl x509 -subject_hash -noout -in "$dir/apns-server.crt").0
cert-sync --quiet --user "$dir/apns-server.crt"

for port in 2121 2222; do
  for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
done
