#!/usr/bin/env bash
# Starts the game server stand-in on the port that src/server.ini names, then the game (the host) on this
# terminal's input; the server stops when the game quits. `./start.sh --new-user ...` starts the server with a new user.
set -euo pipefail
cd "$(dirname "$0")"
port=$(sed -n 's|^host=http://127.0.0.1:\([0-9]*\).*|\1|p' src/server.ini)
dotnet build -v q -nologo stubs/GameServer/GameServer.csproj >/dev/null || { echo "the server stand-in does not build"; exit 1; }
new_user=
if [ "${1:-}" = --new-user ]; then new_user=--new-user; shift; fi
dotnet run --no-build --project stubs/GameServer -- --port "$port" $new_user &
server=$!
trap 'kill $server 2>/dev/null' EXIT
dotnet run --project host -- "$@"
