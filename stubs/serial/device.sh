#!/usr/bin/env bash
# Stand-in for a serial device: socat makes a pty pair whose one end is linked as DEVICE (a
# /dev/ttyS<N> name, so Mono's SerialPort.GetPortNames lists it) and whose other end is appended to
# OUTPUT, the text the port received. It also builds libmodemlines.so beside this script: start
# the program with LD_PRELOAD pointing at it so that SerialPort.Open works on the pty.
# Usage: stubs/serial/device.sh DEVICE OUTPUT   (runs until killed)
set -eu
here=$(cd "$(dirname "$0")" && pwd)
device=${1:-/dev/ttyS77}
output=${2:-$PWD/serial-received.txt}
[ -f "$here/libmodemlines.so" ] || gcc -shared -fPIC -o "$here/libmodemlines.so" "$here/modem_lines.c" -ldl
rm -f "$device"
socat -u PTY,raw,echo=0,link="$device" OPEN:"$output",creat,append &
socat_pid=$!
trap 'kill $socat_pid $holder_pid 2>/dev/null' EXIT INT TERM
for _ in $(seq 50); do [ -e "$device" ] && break; sleep 0.1; done
# Holding the device open keeps the pty up while the program opens and closes the port per message.
sleep infinity < "$device" &
holder_pid=$!
echo "serial device $device ready, received text goes to $output"
wait $socat_pid
