#!/usr/bin/env bash
# Starts the site, loads its own status rows, requests the page for each job and checks the answers.
set -uo pipefail
cd "$(dirname "$0")"
rm -f src/App_Data/log.txt
setsid ./start.sh > /tmp/dtocstatus-start.log 2>&1 &
server=$!
trap 'kill -- -$server 2>/dev/null' EXIT
url=http://127.0.0.1:8080/dtocstatus.aspx
for _ in $(seq 120); do curl -sf -o /dev/null "$url" && break; sleep 1; done
PGPASSWORD=trading psql -h localhost -U trading -d trading -q -v ON_ERROR_STOP=1 \
    -c 'TRUNCATE dtc_status' -c '\copy dtc_status from pstdin' <<'ROWS' || { cat /tmp/dtocstatus-start.log; exit 1; }
A	G1	D1	RETAIL	CG1	C1	A
M	G1	D1	HNI	CG2	C2	P
A	G2	D2	RETAIL	CG1	C3	A
ROWS

passed=0 failed=0
check() { # name, expected body, curl arguments...
    local name=$1 want=$2 got; shift 2
    got=$(curl -sG "$url" "$@")
    if [ "$got" = "$want" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); printf 'FAIL %s: got [%s], want [%s]\n' "$name" "$got" "$want"; fi
}
D1='A~G1~D1~RETAIL~CG1~C1~A##M~G1~D1~HNI~CG2~C2~P'
key=$(printf %s dtocstatus-api-key | md5sum | cut -c1-32)

check "TWS dealer and group" "$D1" -d 'PRODUCTNAME=TWS&DEALERID=D1&GROUPID=G1&DBPWD=s3cret'
check "other product, colsep and rowsep" 'A|G1|D1|RETAIL|CG1|C1|A;M|G1|D1|HNI|CG2|C2|P;A|G2|D2|RETAIL|CG1|C3|A' \
    -d PRODUCTNAME=OTHER --data-urlencode 'colsep=|' --data-urlencode 'rowsep=;'
check "type=1 base64" 'A~G2~D2~RETAIL~CG1~C3~A' -d type=1 \
    --data-urlencode "enct=$(printf %s 'PRODUCTNAME=TWS&DEALERID=D2&DBPWD=s3cret' | base64 -w0)"
check "type=2 TripleDES" "$D1" -d type=2 \
    --data-urlencode "enct=$(printf %s 'PRODUCTNAME=TWS&GROUPID=G1&DBPWD=s3cret' | openssl enc -des-ede -K "$key" -base64 -A)"
check "type=1 without enct is plain" "$D1" -d 'type=1&PRODUCTNAME=TWS&DEALERID=D1'
check "no matching row" '' -d 'PRODUCTNAME=TWS&DEALERID=NONE'
check "undecryptable type=2 writes nothing" '' -d 'type=2&enct=not-base64'

if [[ $(curl -sG -o /dev/null -w '%{content_type}' "$url" -d 'PRODUCTNAME=TWS&DEALERID=D1' --data-urlencode 'colsep=|') == text/plain* ]]; then
    passed=$((passed + 1))
else
    failed=$((failed + 1)); echo 'FAIL the answer, separators included, is plain text'
fi

log=$(cat src/App_Data/log.txt 2>/dev/null)
if [ "$(grep -c 'DBPWD=\*\*\*\*' <<<"$log")" = 3 ] && ! grep -q s3cret <<<"$log" && grep -q 'FE.Page_Load.*FormatException' <<<"$log"; then
    passed=$((passed + 1))
else
    failed=$((failed + 1)); printf 'FAIL log: password masked and exception logged:\n%s\n' "$log"
fi

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
