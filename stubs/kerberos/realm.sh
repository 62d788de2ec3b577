#!/bin/sh
# Stand-in for a Windows domain sign-in: sets up a throwaway MIT Kerberos realm on loopback (Debian's
# krb5-kdc), so that Mono's SqlClient can use Integrated Security against the SQL Server stand-in.
#   stubs/kerberos/realm.sh DIR [INSTANCE ...]   then   export KRB5_CONFIG=DIR/krb5.conf
# It writes krb5.conf and kdc.conf into DIR, creates the realm, a client principal whose keytab is the
# default client keytab (so no kinit is needed), and the service names MSSQLSvc/localhost[:port|:instance],
# then starts krb5kdc on 127.0.0.1:60088 (its pid in DIR/krb5kdc.pid).
set -e
dir=$(mkdir -p "$1" && cd "$1" && pwd)
shift
realm=HEALTHCHECK.TEST
[ -f "$dir/krb5kdc.pid" ] && kill "$(cat "$dir/krb5kdc.pid")" 2>/dev/null || true
rm -f "$dir"/principal* "$dir"/*.keytab "$dir"/stash "$dir"/ccache
cat > "$dir/krb5.conf" <<CONF
[libdefaults]
    default_realm = $realm
    dns_lookup_kdc = false
    dns_lookup_realm = false
    rdns = false
    dns_canonicalize_hostname = false
    default_client_keytab_name = FILE:$dir/client.keytab
    default_ccache_name = FILE:$dir/ccache

[realms]
    $realm = {
        kdc = 127.0.0.1:60088
    }

[domain_realm]
    localhost = $realm
CONF
cat > "$dir/kdc.conf" <<CONF
[kdcdefaults]
    kdc_ports = 60088
    kdc_tcp_ports = 60088

[realms]
    $realm = {
        database_name = $dir/principal
        key_stash_file = $dir/stash
        acl_file = $dir/kadm5.acl
        supported_enctypes = aes256-cts-hmac-sha1-96:normal
    }
CONF
: > "$dir/kadm5.acl"
export KRB5_CONFIG="$dir/krb5.conf" KRB5_KDC_PROFILE="$dir/kdc.conf"
kdb5_util create -s -r $realm -P "$(head -c 24 /dev/urandom | od -An -tx1 | tr -d ' \n')" >/dev/null 2>&1
kadmin.local -q "addprinc -randkey healthcheck" >/dev/null 2>&1
kadmin.local -q "ktadd -k $dir/client.keytab healthcheck" >/dev/null 2>&1
for service in MSSQLSvc/localhost MSSQLSvc/localhost:1433 $(for i in "$@"; do echo "MSSQLSvc/localhost:$(echo "$i" | tr 'A-Z' 'a-z')"; done); do
    kadmin.local -q "addprinc -randkey $service" >/dev/null 2>&1
done
krb5kdc -P "$dir/krb5kdc.pid"
echo "Kerberos realm $realm on 127.0.0.1:60088: export KRB5_CONFIG=$dir/krb5.conf"
