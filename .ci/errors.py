#!/usr/bin/env python3
"""Builds src with no file left out (but those left out by hand) and prints the errors that remain,
most common first: the true worklist, since a type with errors still stands for its users.
  python3 .ci/errors.py [PATH-PREFIX]   errors in files under src/PATH-PREFIX only"""
import os, re, subprocess, sys, collections
ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
PROJ = os.path.join(ROOT, 'src', 'Assembly-CSharp.csproj')
BEGIN, END = '<!-- LEFT OUT BEGIN -->', '<!-- LEFT OUT END -->'
text = open(PROJ, encoding='utf-8').read()
head, rest = text.split(BEGIN, 1)
tail = rest.split(END, 1)[1]
hand = re.sub(r'<Compile Remove="([^"]+)"', r'<Compile Remove="../src/\1"', head)
hand = hand.replace('<PropertyGroup>', '<PropertyGroup>\n    <EnableDefaultCompileItems>false</EnableDefaultCompileItems>', 1)
hand = hand.replace('<ItemGroup>', '<ItemGroup>\n    <Compile Include="../src/**/*.cs" Exclude="../src/obj/**;../src/bin/**" />\n  </ItemGroup>\n  <ItemGroup>', 1)
os.makedirs(os.path.join(ROOT, '.allfiles'), exist_ok=True)
tmp = os.path.join(ROOT, '.allfiles', 'AllFiles.csproj')
open(tmp, 'w', encoding='utf-8').write(hand + BEGIN + END + tail)
r = subprocess.run(['dotnet', 'build', tmp, '-nologo', '-v', 'q', '-clp:ErrorsOnly;NoSummary', '-p:WarningLevel=0'],
                   capture_output=True, text=True, cwd=ROOT)
prefix = sys.argv[1] if len(sys.argv) > 1 else ''
errs = set()
for line in r.stdout.splitlines():
    m = re.match(r'^(.*?)\((\d+),(\d+)\): error (CS\d+): (.*?)(?: \[[^\]]*\])?$', line.strip())
    if m:
        rel = os.path.relpath(m.group(1), os.path.join(ROOT, 'src'))
        if rel.startswith(prefix):
            errs.add((rel, int(m.group(2)), m.group(4), m.group(5)))
by = collections.Counter(re.sub(r" and no accessible.*| \(are you.*", '', e[3]) for e in errs)
files = collections.Counter(e[0] for e in errs)
print('%d errors in %d files' % (len(errs), len(files)))
for k, v in by.most_common(int(os.environ.get('TOP', '60'))):
    print('%5d  %s' % (v, k))
if os.environ.get('LIST'):
    for e in sorted(errs):
        print('%s(%d): %s %s' % e)
