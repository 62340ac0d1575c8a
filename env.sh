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
start_firebird() {
  [ -x /usr/sbin/fbguard ] || return 0
  local conf=/etc/firebird/3.0/firebird.conf
  grep -q '^RemoteBindAddress' $conf || echo 'RemoteBindAddress = 127.0.0.1' >> $conf
  if ! (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; then
    service firebird3.0 start >/dev/null 2>&1 || true
    for i in $(seq 1 30); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 1; done
  fi
  local sysdba db=/tmp/garneno-init-$$.fdb
  sysdba=$(sed -n 's/^ISC_PASSWORD="\?\([^"]*\)"\?/\1/p' /etc/firebird/3.0/SYSDBA.password)
  printf "create database '127.0.0.1:%s' user 'SYSDBA' password '%s';\ncreate or alter user GARNENO password '%s' grant admin role;\ncommit;\ngrant create database to user GARNENO;\ncommit;\ndrop database;\n" \
    "$db" "$sysdba" "$ISC_PASSWORD" | ISC_USER= ISC_PASSWORD= isql-fb -q >/dev/null
}
