#!/usr/bin/env bash
# Starts the program (README). Not usable until 007 builds.
set -euo pipefail
cd "$(dirname "$0")"
echo "007_HuntercoinNetGame does not build yet" >&2
exit 1
