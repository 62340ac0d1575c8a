#!/bin/bash
# start.sh NAME [args]: builds if needed, sets what the program needs and starts program NAME with its own arguments.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
source ./env.sh
NAME="$1"; shift || true
export SYSTEMDIR="${SYSTEMDIR:-$ROOT/.run/system}"
set_systemdir "$SYSTEMDIR"
[ -f "$ROOT/.run/built" ] && [ -z "$(find . -newer "$ROOT/.run/built" \( -name '*.cs' -o -name '*.csproj' -o -name '*.resx' -o -name '*.xaml' \) -not -path './.run/*' | head -1)" ] ||
  { dotnet build All.sln -nologo -v q -clp:ErrorsOnly && touch "$ROOT/.run/built"; }
exe() { echo "$ROOT/$1/bin/Debug/net48/$2.exe"; }
# Lays the OPC client's program folder as the CalmeLor service (029) expects it: PROGRAMDIR\FRAKONET-OPC-CLIENT\
# GarnenoOpcClient.exe, the DatenLoader stand-in in PROGRAMDIR\DatenLoader\, a sample configuration in SYSTEMDIR
# (kept if present) and the simulated OPC server of the toolkit stand-in (OPCTOOLBOX_SIMULATION).
lay_opcclient() {
  OPCCLIENT_DIR="${PROGRAMDIR:-$SYSTEMDIR}/FRAKONET-OPC-CLIENT"
  mkdir -p "$OPCCLIENT_DIR" "$OPCCLIENT_DIR/../DatenLoader"
  cp "$ROOT"/GarnenoOpcClient/bin/Debug/net48/*.{exe,dll,config} "$OPCCLIENT_DIR/"
  cp "$ROOT"/stubs/DatenLoader/bin/Debug/net48/DatenLoader.exe* "$OPCCLIENT_DIR/../DatenLoader/"
  cp -rn "$ROOT/GarnenoOpcClient/system/." "$SYSTEMDIR/"
  export OPCTOOLBOX_SIMULATION="${OPCTOOLBOX_SIMULATION:-$ROOT/GarnenoOpcClient/OpcSimulation.ini}"
}
case "$NAME" in
  OpcClient)
    # Runs until CloseRequested=1 in OPCCLIENT.INI; under Xvfb when there is no DISPLAY (it stops through WinForms).
    lay_opcclient
    [ -n "$DISPLAY" ] || exec xvfb-run -a mono "$OPCCLIENT_DIR/GarnenoOpcClient.exe" "$@"
    exec mono "$OPCCLIENT_DIR/GarnenoOpcClient.exe" "$@" ;;
  *)
    echo "usage: start.sh NAME [args]   (see README.md for the programs)" >&2; exit 2 ;;
esac
