#!/usr/bin/env bash
# Starts the game with the stand-in of its server: the stand-in (stubs/GameServer) on a free loopback port,
# GAME_HTTP_BASE pointed at it, then the host with the options given (--save DIR, --script FILE …). The stand-in's
# log (each request and its answer) goes to standard error; it stops when the host ends. What the game sent is kept
# in the folder GAME_SERVER_STATE names, else in a new temp folder; GAME_SERVER_DATA names a data folder in place of
# stubs/GameServer/data.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/GameServer -nologo -v q > /dev/null
dotnet build host -nologo -v q > /dev/null
log=$(mktemp)
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll ${GAME_SERVER_STATE:+--state "$GAME_SERVER_STATE"} ${GAME_SERVER_DATA:+--data "$GAME_SERVER_DATA"} > "$log" &
server=$!
trap 'kill $server $tailer 2>/dev/null; rm -f "$log"' EXIT
tailer=
until [ -s "$log" ]; do kill -0 $server || exit 1; sleep 0.1; done
export GAME_HTTP_BASE=$(head -1 "$log")
tail -n +2 -f "$log" >&2 &
tailer=$!
dotnet host/bin/Debug/net10.0/Host.dll "$@"
