#!/usr/bin/env bash
# Installs from Debian what the build, the tests and the runs need. Safe to run twice.
set -e
packages="mono-complete mariadb-server xvfb mono-fastcgi-server4 nginx"
missing=""
for p in $packages; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    sudo=""; [ "$(id -u)" = 0 ] || sudo="sudo"
    $sudo apt-get update -qq
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq $missing
fi
