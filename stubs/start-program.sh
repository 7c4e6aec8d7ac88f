#!/bin/bash
# Starts the program on the focuser stand-in: builds both, starts the stand-in (StandIns.exe
# focuser) with its serial link (socat, a pseudo-terminal linked as /dev/ttyUSB<n>), and runs the
# program under Mono with the modem-line stand-in preloaded. Give --hc for the stand-in's
# hand-controller mode. The stand-in stops when the program ends.
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/StandIns -c Release -v q -nologo > /dev/null
log="$(mktemp)"
exec 3> >(exec mono stubs/StandIns/bin/Release/net48/StandIns.exe focuser --serial "$@" > "$log")
until grep -q /dev/ttyUSB "$log"; do sleep 0.2; done
cat "$log"
stubs/preload.sh mono src/bin/Release/net48/FocuserCalibrationProgram.exe
