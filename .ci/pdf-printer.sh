#!/usr/bin/env bash
# プリンターの代わり：CUPS と cups-pdf の PDF キュー (印刷ジョブは ~/PDF に PDF として書かれる)
set -e
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
  cupsd
  for i in $(seq 1 20); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.5; done
fi
lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
