#!/bin/bash
# Builds everything, then runs the tests (./run.sh test) or starts the program (./run.sh start), with what
# they need from stubs/: a Kerberos realm for Integrated Security, the SQL Server stand-in on 127.0.0.1,
# and SQLCMD and installutil on PATH. The repository is created by the setup action when it is missing.
# Under Xvfb where there is no display. State (realm, databases) is kept in .state/ (HEALTHCHECK_STATE).
set -eo pipefail
cd "$(dirname "$0")"
root=$PWD
state=${HEALTHCHECK_STATE:-$root/.state}
mode=${1:-start}
dotnet build SQLServerHealthCheck.slnx -nologo -v q -clp:ErrorsOnly
export KRB5_CONFIG=$state/krb5/krb5.conf MONO_IOMAP=all PATH=$root/stubs/sqlcmd:$root/stubs/installutil:$PATH
[ "$mode" = test ] && rm -rf "$state/data"
stubs/kerberos/realm.sh "$state/krb5" SALES
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll --data "$state/data" --hosts stubs/hosts &
server=$!
trap 'kill $server; kill $(cat "$state/krb5/krb5kdc.pid")' EXIT
for i in $(seq 1 50); do (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.2; done
display() { if [ -n "$DISPLAY" ]; then "$@"; else xvfb-run -a -s "-screen 0 1400x900x24" "$@"; fi; }
if [ ! -f "$state/data/MSSQLSERVER/sqlserverhealthcheck.db" ]; then
    (cd InstallHealthCheckDatabase/bin/Debug/net48 && display installutil /dbname=localhost InstallHealthCheckDatabase.dll)
fi
case $mode in
    test)
        # The runner is copied beside the tests, so that the report forms find Reports\ beside the "program".
        tests=tests/SQLServerHealthCheck.Tests/bin/Debug/net48
        cp "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"/xunit.runner.console/2.9.3/tools/net48/* $tests/
        display timeout 1500 mono $tests/xunit.console.exe $tests/SQLServerHealthCheck.Tests.dll | tee "$state/tests.log"
        sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' "$state/tests.log" | { read total errors failed; [ -n "$total" ] && echo "tests: $((total - errors - failed)) passed, $((errors + failed)) failed" && [ "$((errors + failed))" = 0 ]; }
        ;;
    start)
        cd SQLServerHealthCheck.PL/bin/Debug/net48 && display mono SQLServerHealthCheck.PL.exe
        ;;
esac
