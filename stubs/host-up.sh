#!/bin/sh
# Brings up the stand-in Windows host on this machine (see README): the CUPS scheduler as the
# spooler, a stand-in printer queue DLP1 with the monitored driver (stubs/dotmatrix.ppd) on
# socket://127.0.0.1:9101, where nothing listens, so that a raw job stays printing), snmpd as the
# printer (stubs/snmpd.conf), and the Print key that Windows always has, in Mono's registry.
# Running it again does no harm.
set -e
here=$(cd "$(dirname "$0")" && pwd)

if ! lpstat -r 2>/dev/null | grep -q "is running"; then
    mkdir -p /run/cups
    cupsd
    for i in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
fi
lpstat -p DLP1 >/dev/null 2>&1 ||
    lpadmin -p DLP1 -E -v socket://127.0.0.1:9101 -P "$here/dotmatrix.ppd" 2>/dev/null

# the agent answers the stand-in's own OIDs; Debian's snmpd, as installed, gives way (through the
# pid file that it writes)
if ! snmpget -v1 -c public -r 0 -t 1 127.0.0.1 1.3.6.1.4.1.32473.1.2.0 >/dev/null 2>&1; then
    if [ -f /run/snmpd.pid ]; then
        kill "$(cat /run/snmpd.pid)" 2>/dev/null || true
        sleep 1
    fi
    snmpd -C -c "$here/snmpd.conf" -Lf /tmp/dlpstm-snmpd.log -p /tmp/dlpstm-snmpd.pid
    for i in $(seq 50); do
        snmpget -v1 -c public -r 0 -t 1 127.0.0.1 1.3.6.1.4.1.32473.1.2.0 >/dev/null 2>&1 && break; sleep 0.2
    done
fi

mkdir -p /etc/mono/registry/LocalMachine/system/currentcontrolset/control/print
