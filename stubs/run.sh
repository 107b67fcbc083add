#!/usr/bin/env bash
# Starts the built tray program under Mono with the key stand-in in this folder (libuser32.so),
# building it first when it is missing.
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
[ -f "$stubs/libuser32.so" ] || gcc -shared -fPIC -o "$stubs/libuser32.so" "$stubs/user32.c"
export LD_LIBRARY_PATH="$stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_IOMAP=all
exec mono "$stubs/../src/bin/Debug/net48/RemoteCS.exe" "$@"
