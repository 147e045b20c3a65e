#!/usr/bin/env bash
# Stand-in for the update server (https://updates.example), which can't be had here.
# Serves the files of a folder over HTTP on 127.0.0.1 with Python's http.server, so that
# /updater/updater_v_<version>.zip and /api/<subscription>/<company>/sat/config are the files
# at those paths under the folder.
# Usage: stubs/servidor_updates.sh <folder> <port>
set -eu
exec python3 -m http.server --bind 127.0.0.1 --directory "$1" "$2"
