#!/usr/bin/env bash
# Starts what the tests and the example run against, or stops it again:
#   scripts/standins.sh start DIR...   PostgreSQL in a temporary folder with the schema of db/,
#                                      the SQL Server stand-in (stubs/SqlServer), the web-service
#                                      stand-in (stubs/WebService), and, beside the built library in
#                                      each DIR, EPCSysConfig.XML and the shell32 stand-in
#                                      (stubs/shell32, libshell32.so)
#   scripts/standins.sh stop
# Ports: WBIZ_PG_PORT (55433), WBIZ_SQL_PORT (14330), WBIZ_WEB_PORT (18080).
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
STATE=${WBIZ_STATE:-/tmp/wbiz-standins}
PG_PORT=${WBIZ_PG_PORT:-55433}
SQL_PORT=${WBIZ_SQL_PORT:-14330}
WEB_PORT=${WBIZ_WEB_PORT:-18080}
PG_BIN=/usr/lib/postgresql/15/bin

stop() {
    [ -f "$STATE/sqlserver.pid" ] && kill "$(cat "$STATE/sqlserver.pid")" 2>/dev/null || true
    [ -f "$STATE/webservice.pid" ] && kill "$(cat "$STATE/webservice.pid")" 2>/dev/null || true
    [ -d "$STATE/data" ] && su postgres -c "$PG_BIN/pg_ctl -D $STATE/data -m fast stop" >/dev/null 2>&1 || true
    rm -rf "$STATE"
}

wait_for() { # file text
    for _ in $(seq 1 120); do grep -q "$2" "$1" 2>/dev/null && return 0; sleep 0.5; done
    echo "not started: $1" >&2; cat "$1" >&2; return 1
}

start() {
    stop
    mkdir -p "$STATE"; chown postgres "$STATE"
    su postgres -c "$PG_BIN/initdb -D $STATE/data -A trust -U postgres" >/dev/null
    su postgres -c "$PG_BIN/pg_ctl -D $STATE/data -o '-p $PG_PORT -k $STATE -c listen_addresses=127.0.0.1' -l $STATE/pg.log -w start" >/dev/null
    psql -q -h 127.0.0.1 -p "$PG_PORT" -U postgres -c "CREATE DATABASE wbiz" -c "ALTER DATABASE wbiz SET search_path = dbo, public"
    cat "$ROOT"/db/*.sql | psql -q -h 127.0.0.1 -p "$PG_PORT" -U postgres -d wbiz -v ON_ERROR_STOP=1 >/dev/null

    dotnet build "$ROOT/stubs/SqlServer" -c Release -o "$STATE/sqlserver" -v q -nologo >/dev/null
    nohup dotnet "$STATE/sqlserver/SqlServerStandIn.dll" --port "$SQL_PORT" \
        --pg "Host=127.0.0.1;Port=$PG_PORT;Username=postgres;Database=wbiz" > "$STATE/sqlserver.log" 2>&1 &
    echo $! > "$STATE/sqlserver.pid"
    wait_for "$STATE/sqlserver.log" "listening"

    dotnet build "$ROOT/stubs/WebService" -c Release -o "$STATE/webservice" -v q -nologo >/dev/null
    nohup dotnet "$STATE/webservice/WebServiceStandIn.dll" --urls "http://127.0.0.1:$WEB_PORT" \
        --pg "Host=127.0.0.1;Port=$PG_PORT;Username=postgres;Database=wbiz" > "$STATE/webservice.log" 2>&1 &
    echo $! > "$STATE/webservice.pid"
    wait_for "$STATE/webservice.log" "listening"

    for dir in "$@"; do
        gcc -shared -fPIC -O2 -o "$dir/libshell32.so" "$ROOT/stubs/shell32/shell32.c"
        mcs -nologo -out:"$STATE/WriteConfig.exe" -r:"$dir/WBizLogics.dll" "$ROOT/scripts/WriteConfig.cs"
        MONO_PATH="$dir" mono "$STATE/WriteConfig.exe" "$dir/EPCSysConfig.XML" \
            "Data Source=127.0.0.1,$SQL_PORT;Initial Catalog=wbiz;User ID=wbiz;Password=wbiz" "http://127.0.0.1:$WEB_PORT/"
    done
}

case "${1:-}" in
    start) shift; start "$@" ;;
    stop) stop ;;
    *) echo "usage: $0 start DIR... | stop" >&2; exit 2 ;;
esac
