# Sourced by test.sh and start.sh: the settings every program of the system needs here.
export MONO_IOMAP=all
# Folders the programs create must stay writable for the Firebird server (user firebird).
umask 000
export ISC_USER=GARNENO
export ISC_PASSWORD="${ISC_PASSWORD:-garneno-local}"
# Every path of the system starts at HKLM\SOFTWARE\GARNENO\SYSTEM\SYSTEMDIR (Mono keeps HKLM as files).
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-/etc/mono/registry}"
set_systemdir() {
  local dir="$1" key=$MONO_REGISTRY_PATH/LocalMachine/software/garneno/system
  mkdir -p "$dir" "$key"
  cat > "$key/values.xml" <<XML
<values>
<value name="SYSTEMDIR" type="string">$dir/</value>
<value name="PROGRAMDIR" type="string">${PROGRAMDIR:-$dir/}</value>
</values>
XML
}
# Starts Firebird 3 on 127.0.0.1:3050 and creates the user GARNENO with the ISC_PASSWORD password, allowed to create databases.
# A SYSDBA without a password (apt's non-interactive install) gets one first, set in the security database with the
# server stopped and written into SYSDBA.password; a password set already is kept.
start_firebird() {
  [ -x /usr/sbin/fbguard ] || return 0
  local conf=/etc/firebird/3.0/firebird.conf pwfile=/etc/firebird/3.0/SYSDBA.password sysdba restart=""
  grep -q '^RemoteBindAddress' $conf || { echo 'RemoteBindAddress = 127.0.0.1' >> $conf; restart=1; }
  sysdba=$(sed -n 's/^ISC_PASSWORD="\?\([^"]*\)"\?/\1/p' $pwfile)
  if [ -z "$sysdba" ]; then
    sysdba=$(head -c 9 /dev/urandom | od -An -tx1 | tr -d ' \n')
    service firebird3.0 stop >/dev/null 2>&1 || true
    printf "create or alter user SYSDBA password '%s';\ncommit;\n" "$sysdba" |
      ISC_USER= ISC_PASSWORD= runuser -u firebird -- isql-fb -q -user SYSDBA /var/lib/firebird/3.0/system/security3.fdb
    sed -i "s/^ISC_PASSWORD=.*/ISC_PASSWORD=\"$sysdba\"/" $pwfile
    restart=1
  fi
  [ -n "$restart" ] && service firebird3.0 stop >/dev/null 2>&1
  if ! (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; then
    service firebird3.0 start >/dev/null 2>&1 || true
    for i in $(seq 1 30); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 1; done
  fi
  local db=/tmp/garneno-init-$$.fdb
  printf "create database '127.0.0.1:%s' user 'SYSDBA' password '%s';\ncreate or alter user GARNENO password '%s' grant admin role;\ncommit;\ngrant create database to user GARNENO;\ncommit;\ndrop database;\n" \
    "$db" "$sysdba" "$ISC_PASSWORD" | ISC_USER= ISC_PASSWORD= isql-fb -q >/dev/null
}
