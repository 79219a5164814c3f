#!/bin/sh
# Stand-in for VS Code's command line (code.cmd): prints its arguments on one line.
echo "$@"
