#!/usr/bin/env bash
# Builds the kernel32 stand-in, starts Redis on 127.0.0.1 when it isn't running, builds
# everything and runs the tests.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/kernel32/libkernel32.dll.so stubs/kernel32/kernel32.c
redis-cli -h 127.0.0.1 ping >/dev/null 2>&1 || redis-server --bind 127.0.0.1 --daemonize yes
until redis-cli -h 127.0.0.1 ping >/dev/null 2>&1; do sleep 0.1; done
export LD_LIBRARY_PATH="$PWD/stubs/kernel32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
dotnet test Program.slnx
