#!/usr/bin/env bash
# Starts a local MariaDB on DB_HOST:DB_PORT (scripts/db.conf), its data in .mariadb/ of this checkout,
# and creates the database and user of the tests and examples. Safe to run when it already runs.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
. "$root/scripts/db.conf"
dir="$root/.mariadb"
socket="/tmp/renlara-mariadb-$DB_PORT.sock"
user=$(id -un)

if ! mariadb-admin --socket="$socket" -u "$user" ping >/dev/null 2>&1; then
    if [ ! -d "$dir/data/mysql" ]; then
        mkdir -p "$dir/data"
        mariadb-install-db --no-defaults --user="$user" --datadir="$dir/data" >"$dir/install.log" 2>&1
    fi
    nohup mariadbd --no-defaults --user="$user" --datadir="$dir/data" --bind-address="$DB_HOST" --skip-name-resolve \
        --port="$DB_PORT" --socket="$socket" --pid-file="$dir/mariadb.pid" \
        --log-error="$dir/mariadb.log" >/dev/null 2>&1 &
    for i in $(seq 60); do
        mariadb-admin --socket="$socket" -u "$user" ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

mariadb --socket="$socket" -u "$user" <<SQL
DROP USER IF EXISTS ''@'localhost', ''@'$(hostname)';
CREATE DATABASE IF NOT EXISTS \`$DB_NAME\`;
CREATE USER IF NOT EXISTS '$DB_USER'@'%' IDENTIFIED BY '$DB_PASSWORD';
GRANT ALL PRIVILEGES ON \`$DB_NAME\`.* TO '$DB_USER'@'%';
FLUSH PRIVILEGES;
SQL
mariadb --socket="$socket" -u "$user" "$DB_NAME" < "$root/scripts/demo-schema.sql"
echo "MariaDB runs on $DB_HOST:$DB_PORT, database $DB_NAME"
