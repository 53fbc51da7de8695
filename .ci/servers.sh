#!/usr/bin/env bash
# Starts PostgreSQL and MariaDB for the tests, each on 127.0.0.1 only, in data folders of their own,
# with the user veltetor (password veltetor) that may create databases.
set -euo pipefail
PGPORT=${PGPORT:-5432}
MYPORT=${MYPORT:-3306}
RUN=${VELTETOR_RUN_DIR:-/tmp/veltetor-servers}
mkdir -p "$RUN"

PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
if ! su postgres -c "$PGBIN/pg_isready -h 127.0.0.1 -p $PGPORT -q"; then
    rm -rf "$RUN/pg" && mkdir -p "$RUN/pg" && chown postgres "$RUN/pg"
    su postgres -c "$PGBIN/initdb -D $RUN/pg/data -A trust -E UTF8 --locale=C.UTF-8 >/dev/null"
    su postgres -c "$PGBIN/pg_ctl -D $RUN/pg/data -l $RUN/pg/log -w -o \"-c listen_addresses=127.0.0.1 -p $PGPORT -k $RUN/pg\" start >/dev/null"
fi
psql -h 127.0.0.1 -p "$PGPORT" -U postgres -qtc "SELECT 1 FROM pg_roles WHERE rolname='veltetor'" | grep -q 1 \
    || psql -h 127.0.0.1 -p "$PGPORT" -U postgres -qc "CREATE ROLE veltetor LOGIN SUPERUSER PASSWORD 'veltetor'"

if ! mariadb-admin --protocol=tcp -h 127.0.0.1 -P "$MYPORT" -u veltetor -pveltetor ping >/dev/null 2>&1; then
    rm -rf "$RUN/my" && mkdir -p "$RUN/my" && chown mysql "$RUN/my"
    mariadb-install-db --user=mysql --datadir="$RUN/my/data" --auth-root-authentication-method=normal >/dev/null
    (mariadbd --user=mysql --datadir="$RUN/my/data" --bind-address=127.0.0.1 --port="$MYPORT" \
        --socket="$RUN/my/sock" --pid-file="$RUN/my/pid" >"$RUN/my/log" 2>&1 &)
    for _ in $(seq 60); do mariadb-admin --socket="$RUN/my/sock" ping >/dev/null 2>&1 && break; sleep 1; done
    mariadb --socket="$RUN/my/sock" -uroot -e "CREATE USER IF NOT EXISTS 'veltetor'@'%' IDENTIFIED BY 'veltetor'; CREATE USER IF NOT EXISTS 'veltetor'@'localhost' IDENTIFIED BY 'veltetor'; GRANT ALL ON *.* TO 'veltetor'@'%' WITH GRANT OPTION; GRANT ALL ON *.* TO 'veltetor'@'localhost' WITH GRANT OPTION; FLUSH PRIVILEGES;"
fi
