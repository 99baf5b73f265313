#!/usr/bin/env bash
# Stand-in for the product installer the health check starts at its end: it records the
# arguments it was given and the user config file the first one names, then exits.
record="${PIHC_INSTALLER_RECORD:-$(dirname "$0")/installer_record.txt}"
{ echo "ARGS: $*"; cat "$1"; } > "$record"
