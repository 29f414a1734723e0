#!/usr/bin/env bash
# Stand-in for the company's Oracle server: installs Debian's MariaDB when it is missing, starts it,
# gives the user of the default INTEX_DB setting its rights, and creates database intex from
# src/schema.sql when it does not exist yet.
set -e
cd "$(dirname "$0")/.."
if ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb -e "CREATE USER IF NOT EXISTS intex@localhost IDENTIFIED BY 'intex'; GRANT ALL ON *.* TO intex@localhost;"
if ! mariadb -e "USE intex" 2>/dev/null; then
    mariadb -e "CREATE DATABASE intex"
    mariadb intex < src/schema.sql
fi
