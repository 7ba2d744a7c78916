#!/bin/sh
# The start, from the repo root: sh start/run.sh [frames]
# Starts the game-server stand-in (stubs/GameServer) on 127.0.0.1, points the game at it through
# http_proxy, runs the game (start/) until it quits or for the frames given, then stops the server.
set -e
cd "$(dirname "$0")/.."
art="${TMPDIR:-/tmp}/harbormaster-start"
for p in start/Start.csproj stubs/GameServer/GameServer.csproj; do
    dotnet build "$p" --artifacts-path "$art" -nologo > "$art.build.log" 2>&1 || { cat "$art.build.log"; exit 1; }
done
url="$art/server.url"
rm -f "$url"
dotnet "$art/bin/GameServer/debug/GameServer.dll" --port 0 > "$url" &
server=$!
trap 'kill $server' EXIT
while ! grep -q '^http' "$url" 2>/dev/null; do sleep 0.1; done
http_proxy=$(head -n 1 "$url") dotnet "$art/bin/Start/debug/Start.dll" "$@"
