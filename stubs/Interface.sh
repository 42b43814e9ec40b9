#!/bin/sh
# Stand-in for Wolfer's Interface.exe (the vendor's card program, which can't be had here): it appends the
# arguments it was started with, as one line, to Interface.args beside it.
echo "$*" >> "$(dirname "$0")/Interface.args"
