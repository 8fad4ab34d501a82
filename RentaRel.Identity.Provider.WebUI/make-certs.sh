#!/bin/sh
# Test certificates of the identity provider site, made before the start (never committed): the key the admin
# pages (relying application "VIP") sign their requests with, and the key the identity provider signs its
# responses with; each as .pfx (password vip-local, as Web.config names it; SHA-1/3DES, which Mono reads) and its
# public .cer.
set -e
cd "$(dirname "$0")"
mkdir -p App_Data/certs
cd App_Data/certs
for name in vip-request idp-response; do
  [ -f $name.pfx ] && continue
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=$name" -keyout $name.key -out $name.pem 2>/dev/null
  openssl pkcs12 -export -in $name.pem -inkey $name.key -out $name.pfx -passout pass:vip-local -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
  openssl x509 -in $name.pem -outform der -out $name.cer
  rm $name.key $name.pem
done
