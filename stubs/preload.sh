#!/bin/bash
# Builds the modem-line stand-in (modem_lines.c) and runs the given command with it preloaded,
# so that Mono's SerialPort can open a pseudo-terminal.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
gcc -shared -fPIC -O2 -o "$here/modem_lines.so" "$here/modem_lines.c" -ldl
LD_PRELOAD="$here/modem_lines.so" exec "$@"
