#!/usr/bin/env bash
# Starts the built tray program under Mono with the stand-ins in this folder: the key stand-in
# (libuser32.so), the serial-line stand-in (libserialpty.so) and the daemon stand-in. Builds them
# first when they are missing.
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
[ -f "$stubs/libuser32.so" ] || gcc -shared -fPIC -o "$stubs/libuser32.so" "$stubs/user32.c"
[ -f "$stubs/libserialpty.so" ] || gcc -shared -fPIC -o "$stubs/libserialpty.so" "$stubs/serial.c" -ldl
[ -f "$stubs/DravizoXboxDaemon" ] || gcc -o "$stubs/DravizoXboxDaemon" "$stubs/daemon.c"
export LD_LIBRARY_PATH="$stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export PATH="$stubs:$PATH"
export MONO_IOMAP=all
LD_PRELOAD="$stubs/libserialpty.so" exec mono "$stubs/../src/bin/Debug/net48/RemoteCS.exe" "$@"
