#!/usr/bin/env bash
# Starts what the service needs on this machine: PostgreSQL (creating the database and applying src/Schema.sql
# when it is not there yet), the SQL Server stand-in on 127.0.0.1:1433 and the SMS gateway stand-in on
# 127.0.0.1:8090, which writes the messages it accepts to stubs/bin/sms-messages.jsonl.
set -euo pipefail
cd "$(dirname "$0")"
pg_ctlcluster 15 main start >/dev/null 2>&1 || pg_ctlcluster 15 main status >/dev/null
dotnet build -v q -nologo -o bin/out >/dev/null
new=0
if ! runuser -u postgres -- psql -tAc "select 1 from pg_database where datname = 'drawsim'" | grep -q 1; then
    runuser -u postgres -- psql -qc "drop role if exists drawsim" -c "create role drawsim login password 'drawsim'"
    runuser -u postgres -- createdb -O drawsim drawsim
    new=1
fi
export PGHOST=127.0.0.1 PGUSER=drawsim PGPASSWORD=drawsim PGDATABASE=drawsim
[ $new = 0 ] || dotnet bin/out/Stubs.dll apply ../src/Schema.sql >/dev/null || { runuser -u postgres -- dropdb drawsim; exit 1; }
start() { # name port args...
    if ! (exec 3<>/dev/tcp/127.0.0.1/$2) 2>/dev/null; then
        nohup dotnet bin/out/Stubs.dll "${@:3}" > "bin/$1.log" 2>&1 &
        for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$2) 2>/dev/null && return; sleep 0.2; done
        echo "the $1 stand-in did not start: see stubs/bin/$1.log" >&2; exit 1
    fi
}
start sql 1433 sql 1433
start sms 8090 sms 8090 drawsim drawsim-sms "$PWD/bin/sms-messages.jsonl"
