#!/usr/bin/env bash
# Builds the whole solution and runs the tests. MySQL tests use $SPB_TEST_MYSQL (a MySql.Data
# connection string to a server where the user may create databases); when it is not given, a
# private MariaDB is started on 127.0.0.1 at a free port, with its data under the build output,
# and stopped afterwards; it runs with lower_case_table_names=1, which the app's LAN SQL needs
# (it spells some tables USER, DataPrivilege; see README).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
dotnet build SmartPhoneBox.slnx
if [ -z "${SPB_TEST_MYSQL:-}" ]; then
  data="$root/tests/SmartPhoneBox.Tests/bin/mariadb"
  rm -rf "$data" && mkdir -p "$data"
  port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])')
  mariadb-install-db --no-defaults --datadir="$data/db" --user="$(id -un)" --auth-root-authentication-method=normal >"$data/install.log" 2>&1
  mariadbd --no-defaults --datadir="$data/db" --socket="$data/sock" --pid-file="$data/pid" --user="$(id -un)" \
    --bind-address=127.0.0.1 --port="$port" --skip-name-resolve --lower-case-table-names=1 >"$data/server.log" 2>&1 &
  trap 'kill "$(cat "$data/pid" 2>/dev/null)" 2>/dev/null || true' EXIT
  for _ in $(seq 1 60); do mariadb-admin --no-defaults --socket="$data/sock" -uroot ping >/dev/null 2>&1 && break; sleep 0.5; done
  export SPB_TEST_MYSQL="server=127.0.0.1;port=$port;user id=root;password=;SslMode=None;AllowPublicKeyRetrieval=true"
fi
dotnet test tests/SmartPhoneBox.Tests/SmartPhoneBox.Tests.csproj --no-build
