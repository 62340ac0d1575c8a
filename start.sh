#!/bin/bash
# start.sh NAME [args]: builds if needed, sets what the program needs and starts program NAME with its own arguments.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
source ./env.sh
NAME="$1"; shift || true
export SYSTEMDIR="${SYSTEMDIR:-$ROOT/.run/system}"
set_systemdir "$SYSTEMDIR"
mkdir -p "$ROOT/.run"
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
# Starts the meter-gateway / data-collector stand-in (configuration $PQM_CFG, default stubs/PqmGateway/PQM.CFG) on
# 127.0.0.1:PORT unless something answers there already; it ends with this script; its output goes to OUT.
start_pqm() {
  (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0
  mono "$(exe stubs/PqmGateway PqmGateway)" "${PQM_CFG:-$ROOT/stubs/PqmGateway/PQM.CFG}" /PORT=$1 > "$2" & PQM_PID=$!
  trap 'kill $PQM_PID 2>/dev/null' EXIT
  for i in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null && break; sleep 0.2; done
}
# The port of the first data collector in SYSTEMDIR's DEVICETREE.XML (8000 when none is named).
tree_port() { local p; p=$(grep -o 'Port="[0-9]*"' "$SYSTEMDIR/DEVICETREE.XML" 2>/dev/null | head -1 | tr -dc 0-9); echo "${p:-8000}"; }
case "$NAME" in
  PosTail)
    # FILE from the caller's folder, made absolute (this script runs in its own folder); without one the last file.
    [ $# -gt 0 ] && set -- "$(cd "$OLDPWD" && realpath -m -- "$1")"
    [ -n "$DISPLAY" ] || exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$(exe 034_PosTail PosTail)" "$@"
    exec mono "$(exe 034_PosTail PosTail)" "$@" ;;
  LorbeNex)
    # Web API on 127.0.0.1:5000 only (/LOCAL=TRUE); its TOOLS folder gets the comserver and getCOMPorts stand-ins.
    B="$ROOT/037_LorbeNex/bin/Debug/net48"; mkdir -p "$B/TOOLS"
    cp "$(exe stubs/comserver comserver)" "$(exe stubs/getCOMPorts getCOMPorts)" "$B/TOOLS/"
    exec mono "$B/LorbeNex.exe" /LOCAL=TRUE "$@" ;;
  ModbusSlave)
    exec mono "$(exe stubs/ModbusSlave ModbusSlave)" "$@" ;;
  PqmGateway)
    exec mono "$(exe stubs/PqmGateway PqmGateway)" "$@" ;;
  ModbusTCPServer)
    # Starts the meter-gateway (PQM) stand-in on 127.0.0.1:8000 first (configuration $PQM_CFG, default
    # stubs/PqmGateway/PQM.CFG) unless something answers there already; it ends with the gateway.
    start_pqm 8000 /dev/stdout
    mono "$(exe 031_ModbusTCPServer ModbusTCPServer)" "$@" ;;
  AlarmViewer)
    # Console program on RAW_EMIS/PREP_EMIS of the local Firebird server; needs a terminal (waits for keys).
    start_firebird
    exec mono "$(exe 002_AlarmViewerApp AlarmViewerApp)" "$@" ;;
  AlriRex)
    # Example of 018's connection dialog (a library): opens it on the connection string given and prints the
    # result and the string it returns; under Xvfb when there is no DISPLAY. Its "read bus-coupler list" asks
    # the PQM stand-in, started on 127.0.0.1:8000 (configuration $PQM_CFG) unless something answers there.
    start_pqm 8000 /dev/stderr
    X=(); [ -n "$DISPLAY" ] || X=(xvfb-run -a -s "-screen 0 1280x1024x24")
    "${X[@]}" mono "$(exe 018_AlriRex/Example AlriRexExample)" "$@" ;;
  DataPreparer)
    # Console batch job: device history (RAW_DATA, HDB files) into PREP_EMIS on the local Firebird server. With
    # READ_NAMES_AND_UNITS (argument or DATAPREPARER.XML) it asks the devices: the data-collector stand-in is
    # started on the port DEVICETREE.XML names ($PQM_CFG) unless something answers there.
    start_firebird
    if printf '%s\n' "$@" | grep -qi 'READ_NAMES_AND_UNITS=TRUE' ||
       { ! printf '%s\n' "$@" | grep -qi 'READ_NAMES_AND_UNITS=' &&
         grep -qi 'ReadNamesAndUnits="true"' "$SYSTEMDIR/KONFIGPRGDATA\\DATAPREPARER\\DATAPREPARER.XML" 2>/dev/null; }; then
      start_pqm "$(tree_port)" /dev/null
    fi
    mono "$(exe 007_DataPreparerApp DataPreparerApp)" "$@" ;;
  AlarmCollector)
    # Console program: the alarms of the data collectors of DEVICETREE.XML (the sample stubs/PqmGateway/DEVICETREE.XML
    # is copied into SYSTEMDIR when there is none) into RAW_EMIS/PREP_EMIS; needs a terminal (ends on a key). The
    # data-collector stand-in with its alarm list ($PQM_CFG) is started on the tree's port unless something answers there.
    start_firebird
    [ -f "$SYSTEMDIR/DEVICETREE.XML" ] || cp "$ROOT/stubs/PqmGateway/DEVICETREE.XML" "$SYSTEMDIR/"
    start_pqm "$(tree_port)" /dev/null
    mono "$(exe 001_AlarmCollectorApp AlarmCollectorApp)" "$@" ;;
  OpcClient)
    # Runs until CloseRequested=1 in OPCCLIENT.INI; under Xvfb when there is no DISPLAY (it stops through WinForms).
    lay_opcclient
    [ -n "$DISPLAY" ] || exec xvfb-run -a mono "$OPCCLIENT_DIR/GarnenoOpcClient.exe" "$@"
    exec mono "$OPCCLIENT_DIR/GarnenoOpcClient.exe" "$@" ;;
  CalmeLor)
    # The Windows service (029) under mono-service, in the foreground: starts and watches the OPC client laid as for
    # OpcClient; under Xvfb when there is no DISPLAY (the client needs one). Stop it (OnStop closes the client):
    # kill $(cat .run/CalmeLor.lock)
    lay_opcclient
    # The service starts PROGRAMDIR + "FRAKONET-OPC-CLIENT\GarnenoOpcClient.exe": Mono finds the exe (MONO_IOMAP) but
    # takes the folder before the backslash as the client's application base; MONO_PATH shows it its assemblies.
    export MONO_PATH="$OPCCLIENT_DIR"
    B="$ROOT/029_CalmeLor/bin/Debug/net48"
    X=(); [ -n "$DISPLAY" ] || X=(xvfb-run -a)
    exec "${X[@]}" mono-service --no-daemon -l:"$ROOT/.run/CalmeLor.lock" -d:"$B" "$B/CalmeLor.exe" "$@" ;;
  *)
    echo "usage: start.sh NAME [args]   (see README.md for the programs)" >&2; exit 2 ;;
esac
