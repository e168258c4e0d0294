#!/usr/bin/env bash
# Starts the local PostgreSQL and MariaDB on 127.0.0.1 and loads the example's schema and seed rows.
# usage: example/db.sh start | stop
set -euo pipefail
cd "$(dirname "$0")"
DB_USER=${DB_USER:-obrivia} DB_PASS=${DB_PASS:-obrivia} DB_NAME=${DB_NAME:-obrivia}
case "${1:-start}" in
start)
  service postgresql start >/dev/null
  service mariadb start >/dev/null
  for i in $(seq 30); do su postgres -c "psql -qAtc 'select 1'" >/dev/null 2>&1 && break; sleep 1; done
  su postgres -c "psql -qAtc \"select 1 from pg_roles where rolname='$DB_USER'\"" | grep -q 1 ||
    su postgres -c "psql -qc \"create role $DB_USER login password '$DB_PASS'\""
  su postgres -c "psql -qAtc \"select 1 from pg_database where datname='$DB_NAME'\"" | grep -q 1 ||
    su postgres -c "createdb -O $DB_USER $DB_NAME"
  for f in *.sql; do
    [ -e "$f" ] || continue
    case "$f" in *mysql*) continue ;; esac
    PGPASSWORD=$DB_PASS psql -q -h 127.0.0.1 -U $DB_USER -d $DB_NAME -v ON_ERROR_STOP=1 -f "$f" >/dev/null
  done
  mariadb -e "create database if not exists $DB_NAME; create user if not exists '$DB_USER'@'localhost' identified by '$DB_PASS';
    create user if not exists '$DB_USER'@'127.0.0.1' identified by '$DB_PASS';
    grant all on $DB_NAME.* to '$DB_USER'@'localhost'; grant all on $DB_NAME.* to '$DB_USER'@'127.0.0.1';"
  for f in *mysql*.sql; do
    [ -e "$f" ] || continue
    mariadb -h 127.0.0.1 -u $DB_USER -p$DB_PASS $DB_NAME < "$f"
  done
  ;;
stop)
  service postgresql stop >/dev/null || true
  service mariadb stop >/dev/null || true
  ;;
esac
