#!/usr/bin/env bash
# Starts the stand-in ZENMETRO modem (Modem_Stand_In.cs) behind the pseudo-terminal /dev/ttyUSB_<name>.
# Usage: stubs/Start_Modem.sh <name> <family> <firmware> [REGISTER=VALUE ...] [remote Bluetooth address ...]
# A program that opens the port on Mono needs LD_PRELOAD=<absolute path of stubs/Pty_Shim.so>.
here=$(cd "$(dirname "$0")" && pwd)
cd "$here/../001_VALTATROZENMETROConfigurationMan/Descriptions Produit" || exit 1
exec socat pty,raw,echo=0,link=/dev/ttyUSB_$1 EXEC:"mono $here/bin/Debug/net48/Modem_Stand_In.exe ${*:2}"
