#!/usr/bin/env bash
# Starts the replacement server on 127.0.0.1, then the stand-in phone with the app on it.
# Usage: ./start.sh [device data folder]   (type `help` on the phone for its commands)
set -euo pipefail
cd "$(dirname "$0")"
data="${1:-${GB_DEVICE_DIR:-$PWD/.device}}"
dotnet build stubs/Device/Device.csproj -nologo -v q >/dev/null
dotnet build stubs/Server/Server.csproj -nologo -v q >/dev/null
log=$(mktemp)
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --port 0 >"$log" &
server=$!
tailer=
trap 'kill $server $tailer 2>/dev/null; rm -f "$log"' EXIT
until [ -s "$log" ]; do sleep 0.2; done
export $(head -n 1 "$log" | grep -o "GB_[A-Z_]*=[^ ]*")
# What the server "mails" or "texts" (codes, passwords) is shown on the side.
tail -n +1 -f "$log" | sed -u 's/^/[server] /' >&2 &
tailer=$!
dotnet stubs/Device/bin/Debug/net10.0/Device.dll --data "$data"
