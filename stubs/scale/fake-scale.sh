#!/usr/bin/env bash
# Stand-in for the serial scale: socat makes a pseudo-terminal (default /tmp/ttyScale0) and this
# script writes a weight line such as "ST,GS,  1.250kg" + CR LF into it every half second.
# Usage: fake-scale.sh [link] [weight ...]   (with no weights, random ones are sent)
link="${1:-/tmp/ttyScale0}"; shift || true
socat -d PTY,link="$link.dev",raw,echo=0 PTY,link="$link",raw,echo=0 &
socat_pid=$!
trap 'kill $socat_pid 2>/dev/null' EXIT
while [ ! -e "$link.dev" ]; do sleep 0.1; done
weights=("$@")
i=0
while kill -0 $socat_pid 2>/dev/null; do
  if [ ${#weights[@]} -gt 0 ]; then w=${weights[$((i % ${#weights[@]}))]}; else w=$(printf '%d.%03d' $((RANDOM % 10)) $((RANDOM % 1000))); fi
  printf 'ST,GS,%7skg\r\n' "$w" > "$link.dev" || break
  i=$((i + 1)); sleep 0.5
done
