#!/usr/bin/env bash
# Builds the solution (both parts, the tests and the example) and runs every test against a throwaway PostgreSQL 15 cluster on 127.0.0.1.
# The cluster's connection string reaches the tests as KIT_TEST_POSTGRES; the cluster is stopped
# and removed whatever the result.
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
pgbin=/usr/lib/postgresql/15/bin

if [ ! -x "$pgbin/initdb" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql-15 >/dev/null
fi

data="$(mktemp -d /tmp/kit-pg.XXXXXX)"
port="$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')"
as_pg=()
if [ "$(id -u)" = 0 ]; then
    chown postgres "$data"
    as_pg=(runuser -u postgres --)
fi

stop() {
    "${as_pg[@]}" "$pgbin/pg_ctl" -D "$data/db" -m immediate stop >/dev/null 2>&1 || true
    rm -rf "$data"
}
trap stop EXIT

"${as_pg[@]}" "$pgbin/initdb" -D "$data/db" -U postgres -A trust >/dev/null
"${as_pg[@]}" "$pgbin/pg_ctl" -D "$data/db" -l "$data/log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $port -k $data" start >/dev/null

export KIT_TEST_POSTGRES="Host=127.0.0.1;Port=$port;Username=postgres;Database=postgres"
dotnet build "$root/Kit.slnx"
dotnet test "$root/Kit.slnx" --no-build "$@"
