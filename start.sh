#!/usr/bin/env bash
# Starts the program (README): builds if needed, starts the stand-in servers on 127.0.0.1 at the
# ports of the game's settings file (writing one when there is none), runs the game with this
# terminal as its page input, and stops the servers when the game exits.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
bin=$root/007_HuntercoinNetGame/bin/Release/net48
stubs=$root/stubs
exe=$bin/HuntercoinNetGame.exe
if [ ! -f "$exe" ] || [ -n "$(find 00*/src stubs -name '*.cs' -newer "$exe" -print -quit)" ]; then
  dotnet build HuntercoinNetGame.sln -c Release -nologo -v quiet
fi

# The settings file the game loads (HuntercoinSettings: its hidden file name in the data folder).
# Elements left out keep the program's defaults.
settings=$bin/StaticData/-1916506474
account=player
password=secret
if [ ! -f "$settings" ]; then
  mkdir -p "$(dirname "$settings")"
  cat > "$settings" <<EOF
<HuntercoinSettings xmlns="http://schemas.datacontract.org/2004/07/HuntercoinNetGame.Entity">
  <ApiAddress>http://127.0.0.1:18398/</ApiAddress>
  <ChatServerAddress>127.0.0.1</ChatServerAddress>
  <ChatServerPort>18397</ChatServerPort>
  <DaemonPath>$stubs/DaemonServer/bin/Release/net48/DaemonServer.exe</DaemonPath>
  <OtherCommandLineArgs>-rpcport=18399 -rpcuser=hunter -rpcpassword=hunterpass</OtherCommandLineArgs>
  <RPCAddress>http://127.0.0.1:18399/</RPCAddress>
  <RPCPassword>hunterpass</RPCPassword>
  <RPCUserName>hunter</RPCUserName>
</HuntercoinSettings>
EOF
fi
value() { sed -n "s|.*<$1>\(.*\)</$1>.*|\1|p" "$settings" | head -1; }
port() { value "$1" | sed -n 's|.*:\([0-9]*\)/*$|\1|p'; }

pids=()
stop() { for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done; }
trap stop EXIT
log=$bin/Log
mkdir -p "$log"
# The room the game joins first is its hidden name's id text.
mono "$stubs/ChatServer/bin/Release/net48/ChatServer.exe" "$(value ChatServerPort)" -1916521430 > "$log/ChatServer.out" 2>&1 &
pids+=($!)
mono "$stubs/AccountServer/bin/Release/net48/AccountServer.exe" "$(port ApiAddress)" \
  "$stubs/AccountServer/bin/Release/net48/account.json" "$account" "$password" "$log/AccountServer.log" > "$log/AccountServer.out" 2>&1 &
pids+=($!)
# The daemon host finds this daemon answering; it would start the settings' DaemonPath otherwise.
mono "$stubs/DaemonServer/bin/Release/net48/DaemonServer.exe" "$(port RPCAddress)" \
  "$stubs/DaemonServer/bin/Release/net48/state.json" "$(value RPCUserName)" "$(value RPCPassword)" > "$log/DaemonServer.out" 2>&1 &
pids+=($!)

run=(mono "$exe" "$@")
if [ -z "${DISPLAY:-}" ]; then run=(xvfb-run -a -s "-screen 0 1280x800x24" "${run[@]}"); fi
set +e
"${run[@]}"
status=$?
set -e
exit "$status"
