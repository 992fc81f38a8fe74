#!/usr/bin/env bash
# Test link for the PC program, without hardware: the stand-in unit (a stand-in for the vehicle
# data unit, a device; not its firmware) runs behind socat on a pty that is linked under a serial
# port name Mono lists (/dev/ttyUSB<n>).
#
#   stubs/start.sh unit [MFF] [PORT]  build, start the link in the background, print the port
#   stubs/start.sh stop               stop the link
#   stubs/start.sh [galrorel] [ARGS]  start the link and the upgrade server stand-in, then GalroRel
#                                     on the link (until GalroRel exits)
#
# Env instead of arguments: UNIT_MFF (default stubs/unit/unit.mff), UNIT_PORT (default
# /dev/ttyUSB0); UNIT_RUN is the folder for pid, log and build output (default /tmp/standin-unit);
# UPGRADE_PORT (default 18090) is the upgrade server stand-in's port on 127.0.0.1.
# UNIT_MFF1=1: the unit speaks the older MFF-1 dialect (default MFF then stubs/unit/unit1.mff).
# UNIT_MODULES=<.mff>: the unit reports one module played from that file (1: stubs/unit/unit3.mff).
# Only the PC program gets the preload, socat does not:
#   LD_PRELOAD=stubs/ptyfix/ptyfix.so mono GalroRel.exe
set -euo pipefail
HERE=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
RUN=${UNIT_RUN:-/tmp/standin-unit}
EXE=$HERE/unit/bin/Release/net48/StandInUnit.exe
SO=$HERE/ptyfix/ptyfix.so
mkdir -p "$RUN"

build() {
    if ! dotnet build "$HERE/unit/Unit.csproj" -c Release -nologo -v q >"$RUN/build.log" 2>&1; then
        cat "$RUN/build.log" >&2
        exit 1
    fi
    if [ ! -f "$SO" ] || [ "$HERE/ptyfix/ptyfix.c" -nt "$SO" ]; then
        gcc -shared -fPIC -O2 -Wall -o "$SO" "$HERE/ptyfix/ptyfix.c" -ldl
    fi
}

stop() {
    if [ -f "$RUN/pid" ]; then
        local pid
        pid=$(cat "$RUN/pid")
        # socat was started as the leader of its own process group, with the unit inside it.
        kill -- "-$pid" 2>/dev/null || true
        for _ in $(seq 30); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
        rm -f "$RUN/pid"
    fi
    if [ -f "$RUN/port" ]; then
        local port
        port=$(cat "$RUN/port")
        if [ -L "$port" ]; then rm -f "$port"; fi
        rm -f "$RUN/port"
    fi
}

case "${1:-}" in
unit)
    DEFAULT=$HERE/unit/unit.mff
    [ "${UNIT_MFF1:-}" = 1 ] && DEFAULT=$HERE/unit/unit1.mff
    MFF=$(realpath "${2:-${UNIT_MFF:-$DEFAULT}}")
    [ "${UNIT_MODULES:-}" = 1 ] && UNIT_MODULES=$HERE/unit/unit3.mff
    [ -n "${UNIT_MODULES:-}" ] && export UNIT_MODULES=$(realpath "$UNIT_MODULES")
    PORT=${3:-${UNIT_PORT:-/dev/ttyUSB0}}
    case "$MFF$EXE" in *[\ ,:!]*) echo "paths for socat EXEC must not hold space , : !" >&2; exit 1 ;; esac
    [ -f "$MFF" ] || { echo "no such .mff: $MFF" >&2; exit 1; }
    build
    stop
    if [ -e "$PORT" ] && [ ! -L "$PORT" ]; then
        echo "$PORT exists and is not a link; choose another port" >&2
        exit 1
    fi
    rm -f "$PORT"
    setsid socat -d PTY,link="$PORT",raw,echo=0 EXEC:"mono $EXE $MFF" \
        </dev/null >"$RUN/unit.log" 2>&1 &
    echo $! >"$RUN/pid"
    echo "$PORT" >"$RUN/port"
    for _ in $(seq 100); do
        if [ -L "$PORT" ] && grep -q "GUI lines" "$RUN/unit.log"; then
            echo "$PORT"
            exit 0
        fi
        if ! kill -0 "$(cat "$RUN/pid")" 2>/dev/null; then break; fi
        sleep 0.1
    done
    echo "stand-in unit did not start; log $RUN/unit.log:" >&2
    cat "$RUN/unit.log" >&2
    stop
    exit 1
    ;;
stop)
    stop
    ;;
""|galrorel)
    [ "${1:-}" = galrorel ] && shift
    dotnet build "$HERE/../GalroRel.slnx" -nologo -v q >"$RUN/build-app.log" 2>&1 || { cat "$RUN/build-app.log" >&2; exit 1; }
    "$0" unit >/dev/null
    WS_PORT=${UPGRADE_PORT:-18090}
    python3 "$HERE/upgrade/upgrade_ws.py" "$WS_PORT" "$HERE/unit" >"$RUN/upgrade.log" 2>&1 &
    WS_PID=$!
    trap 'stop; kill $WS_PID 2>/dev/null || true' EXIT
    # View Records' Plot starts wgnuplot.exe from PATH: Debian's gnuplot under that name.
    mkdir -p "$RUN/bin" && ln -sf /usr/bin/gnuplot "$RUN/bin/wgnuplot.exe"
    cd "$HERE/../002_FenriFen/bin/Debug/net48"
    # The upgrade client's URL setting points at the stand-in server.
    sed -i "s#<value>[^<]*upgrade_ws.asmx</value>#<value>http://127.0.0.1:$WS_PORT/upgrade_ws.asmx</value>#" GalroRel.exe.config
    PATH=$RUN/bin:$PATH LD_PRELOAD=$SO MONO_IOMAP=all mono --debug GalroRel.exe "$@"
    ;;
*)
    echo "usage: $0 [galrorel [ARGS]] | unit [MFF] [PORT] | stop" >&2
    exit 2
    ;;
esac
