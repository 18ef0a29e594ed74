#!/usr/bin/env bash
# Starts the game server stand-in on the port that src/server.ini names, then the game (the host) on this
# terminal's input; the server stops when the game quits.
set -euo pipefail
cd "$(dirname "$0")"
port=$(sed -n 's|^host=http://127.0.0.1:\([0-9]*\).*|\1|p' src/server.ini)
dotnet build -v q -nologo stubs/GameServer/GameServer.csproj >/dev/null || { echo "the server stand-in does not build"; exit 1; }
dotnet run --no-build --project stubs/GameServer -- --port "$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
dotnet run --project host -- "$@"
