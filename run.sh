#!/usr/bin/env bash
# bash run.sh test  : 安装依赖、准备数据库、编译、启动替身服务器并运行测试
# bash run.sh start : 同样准备（只向新建的数据库载入结构与示例数据），启动替身服务器，前台运行客户端服务
set -euo pipefail
cd "$(dirname "$0")"
mode="${1:-start}"

if ! command -v mono >/dev/null || ! command -v pg_ctlcluster >/dev/null || ! dpkg -s libgdiplus >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete libgdiplus postgresql
fi

pgver=$(ls /usr/lib/postgresql | sort -n | tail -1)
if ! pg_lsclusters -h "$pgver" main | grep -q online; then
  rm -f /var/run/postgresql/.s.PGSQL.*.lock  # 集群未运行时残留的套接字锁文件会阻止启动
  pg_ctlcluster "$pgver" main start || true
fi
pgsql() { su postgres -c "psql -tAc \"$1\""; }
for i in $(seq 30); do pgsql "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
[ "$(pgsql "SELECT 1 FROM pg_roles WHERE rolname='epos'")" = 1 ] || pgsql "CREATE ROLE epos LOGIN PASSWORD 'epos'"
newdb=0
[ "$(pgsql "SELECT 1 FROM pg_database WHERE datname='epos'")" = 1 ] || { su postgres -c "createdb -O epos epos"; newdb=1; }
if [ "$mode" = test ] || [ "$newdb" = 1 ]; then
  for f in db/schema.sql stubs/pos-data.sql; do
    PGPASSWORD=epos psql -h 127.0.0.1 -U epos -d epos -q -v ON_ERROR_STOP=1 -f "$f" 2>&1 | grep -v NOTICE || true
  done
fi

dotnet build stubs/EposServer/EposServer.csproj -nologo -v q
if ! (exec 3<>/dev/tcp/127.0.0.1/18600) 2>/dev/null; then
  nohup mono stubs/EposServer/bin/Debug/net48/EposServer.exe > stubs/EposServer/bin/epos-server.log 2>&1 &
  sleep 1
fi

if [ "$mode" = test ]; then
  status=0
  dotnet test tests/ClientService.Tests.csproj -nologo 2>&1 | tee /tmp/clientservice-test.log || status=1
  line=$(grep -E 'Failed: +[0-9]+, Passed: +[0-9]+' /tmp/clientservice-test.log | tail -1)
  echo "$(echo "$line" | sed -E 's/.*Passed: +([0-9]+).*/\1/') passed, $(echo "$line" | sed -E 's/.*Failed: +([0-9]+).*/\1/') failed"
  exit $status
fi

dotnet build src/ClientService.csproj -nologo -v q
cd src/bin/Debug/net48
exec mono JalviNo.Dinner.MobileShop.ClientService.exe
