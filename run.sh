#!/usr/bin/env bash
# The project's commands:  ./run.sh test | start | stop
#   test   installs what is missing, sets up the database, builds, starts the site, runs every
#          test, stops the site and prints "N passed, N failed" last
#   start  installs what is missing, sets up the database, builds, starts fastcgi-mono-server4
#          and nginx on 127.0.0.1:8080 and prints the URLs
#   stop   ends exactly the servers that start started
set -euo pipefail
cd "$(dirname "$0")"
ROOT="$(pwd)"
RUN="$ROOT/.run"
export MONO_ENV_OPTIONS="${MONO_ENV_OPTIONS:---debug}"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

install_missing() {
    local need=()
    command -v mono >/dev/null || need+=(mono-complete)
    command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
    [ -x /usr/sbin/nginx ] || need+=(nginx-light)
    [ -x /usr/lib/postgresql/15/bin/postgres ] || need+=(postgresql-15)
    command -v psql >/dev/null || need+=(postgresql-client-15)
    command -v curl >/dev/null || need+=(curl)
    if [ ${#need[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
    fi
}

setup_database() {
    [ -d /etc/postgresql/15/main ] || pg_createcluster 15 main >/dev/null
    # a server ended just before (as at the end of a session) holds its lock until it is reaped
    for i in $(seq 30); do
        pg_isready -q && break
        pg_ctlcluster 15 main start 2>/dev/null || sleep 1
    done
    local q="psql -qtAc"
    su postgres -c "$q \"SELECT 1 FROM pg_roles WHERE rolname = 'welririx'\"" | grep -q 1 ||
        su postgres -c "$q \"CREATE ROLE welririx LOGIN PASSWORD 'welririx'\""
    su postgres -c "$q \"SELECT 1 FROM pg_database WHERE datname = 'welririx'\"" | grep -q 1 ||
        su postgres -c "$q \"CREATE DATABASE welririx OWNER welririx\""
    PGOPTIONS='-c client_min_messages=warning' PGPASSWORD=welririx psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U welririx -d welririx \
        -f db/schema.sql -f db/seed.sql >/dev/null
}

build() {
    dotnet build -nologo -v q -clp:ErrorsOnly Welririx.Search.slnx
}

run_tests() {
    rm -rf "$RUN/tests"
    set +e
    dotnet test -nologo --no-build -v q tests/Welririx.Search.Tests \
        --logger "trx;LogFileName=results.trx" --results-directory "$RUN/tests"
    local rc=$?
    set -e
    python3 - "$RUN/tests/results.trx" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    c = ET.parse(sys.argv[1]).getroot().find('.//{*}Counters').attrib
    print(f"{c['passed']} passed, {int(c['failed']) + int(c.get('error', 0))} failed")
except Exception:
    print("0 passed, 1 failed")
PY
    return $rc
}

start_site() {
    mkdir -p "$RUN/nginx/tmp"
    stop_site
    export MONO_IOMAP=all
    nohup /usr/bin/fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:9000 \
        >"$RUN/fastcgi.log" 2>&1 &
    echo $! >"$RUN/fastcgi.pid"
    /usr/sbin/nginx -p "$RUN/nginx" -c "$ROOT/web/nginx.conf" -g "pid $RUN/nginx.pid;"
    for i in $(seq 180); do curl -sf -o /dev/null 127.0.0.1:8080/Example.aspx && break; sleep 1; done
}

stop_site() {
    for f in nginx fastcgi; do
        [ -f "$RUN/$f.pid" ] && kill "$(cat "$RUN/$f.pid")" 2>/dev/null || true
        rm -f "$RUN/$f.pid"
    done
}

case "${1:-}" in
    test)
        # the page tests send requests to the site on 127.0.0.1:8080
        install_missing; setup_database; build; start_site
        trap stop_site EXIT
        run_tests ;;
    start)
        install_missing; setup_database; build; start_site
        echo "Example:                http://127.0.0.1:8080/Example.aspx"
        echo "Generic search:         http://127.0.0.1:8080/GenericSearch.aspx (opened by the example's Find buttons)"
        echo "Custom search:          http://127.0.0.1:8080/CustomSearch.aspx?Path=Controls/EmployeeSearch.ascx&Title=Employee%20Search (opened by its Custom search buttons)"
        echo "Code definition view:   GlobalCodeDefinition.ascx, swapped into the example by its Department codes button"
        echo "System search popup:    http://127.0.0.1:8080/GenericSystemSearch.aspx?monk=Welririx.Search.SearchApplet&cFam=Resources&cTable=Department&cBind=Employee.Department.Code&cVal=ENG"
        echo "Stop with: ./run.sh stop" ;;
    stop)
        stop_site ;;
    *)
        echo "usage: $0 test|start|stop" >&2; exit 2 ;;
esac
