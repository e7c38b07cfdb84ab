#!/usr/bin/env python3
"""Recomputes the <Compile Remove> list of src/Assembly-CSharp.csproj: starts from every file of src/
(or, with --keep, from the list as it stands), builds, leaves out each file that has an error, and
builds again until the build is clean. Each left-out file goes under a comment naming its first error.
Errors in stubs/ stop it: those are to be fixed, not left out."""
import os, re, subprocess, sys, collections

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
PROJ = os.path.join(ROOT, 'src', 'Assembly-CSharp.csproj')
BEGIN, END = '<!-- LEFT OUT BEGIN -->', '<!-- LEFT OUT END -->'
ERR = re.compile(r'^(.*?)\((\d+),(\d+)\): error (CS\d+): (.*?)(?: \[[^\]]*\])?$')


def reason(code, msg):
    names = re.findall(r"'([^']+)'", msg)
    if code in ('CS0246', 'CS0103') and names:
        return 'missing name ' + names[0]
    if code == 'CS0234' and len(names) >= 2:
        return 'missing name %s.%s' % (names[1], names[0])
    if code == 'CS1061' and len(names) >= 2:
        return 'missing member %s.%s' % (names[0].split('.')[-1], names[1])
    if code == 'CS0117' and len(names) >= 2:
        return 'missing member %s.%s' % (names[0].split('.')[-1], names[1])
    return code + ' ' + re.sub(r"'[^']*'", "'…'", msg)[:80]


def write(left):
    text = open(PROJ, encoding='utf-8').read()
    head, rest = text.split(BEGIN, 1)
    _, tail = rest.split(END, 1)
    groups = collections.defaultdict(list)
    for path, why in left.items():
        groups[why].append(path)
    body = [BEGIN]
    for why in sorted(groups):
        body.append('    <!-- %s -->' % why.replace('--', '- -'))
        for p in sorted(groups[why]):
            body.append('    <Compile Remove="%s" />' % p)
    body.append('    ' + END)
    open(PROJ, 'w', encoding='utf-8').write(head + '\n    '.join(body) + tail)


def current():
    text = open(PROJ, encoding='utf-8').read()
    section = text.split(BEGIN, 1)[1].split(END, 1)[0]
    left, why = {}, 'left out'
    for line in section.splitlines():
        m = re.search(r'<!-- (.*) -->', line)
        if m:
            why = m.group(1)
        m = re.search(r'<Compile Remove="([^"]+)"', line)
        if m:
            left[m.group(1)] = why
    return left


def build():
    r = subprocess.run(['dotnet', 'build', PROJ, '-nologo', '-v', 'q', '-clp:ErrorsOnly;NoSummary',
                        '-p:WarningLevel=0'], capture_output=True, text=True, cwd=ROOT)
    errs = []
    for line in r.stdout.splitlines():
        m = ERR.match(line.strip())
        if m:
            errs.append(m.groups())
        elif ': error ' in line:
            errs.append((None, 0, 0, 'ERR', line.strip()))
    return r.returncode, errs


def main():
    left = current() if '--keep' in sys.argv else {}
    src = os.path.join(ROOT, 'src')
    for round_ in range(1, 100):
        write(left)
        code, errs = build()
        if code == 0:
            print('clean after %d builds; %d files left out' % (round_, len(left)))
            return 0
        new = {}
        for path, _, _, c, msg in errs:
            if path is None or not os.path.abspath(path).startswith(src + os.sep):
                print('error outside src/:', path, c, msg)
                return 1
            rel = os.path.relpath(os.path.abspath(path), src)
            if rel not in left and rel not in new:
                new[rel] = reason(c, msg)
        if not new:
            print('errors that no left-out file explains:', *errs[:20], sep='\n')
            return 1
        left.update(new)
        print('build %d: %d more left out (%d in all)' % (round_, len(new), len(left)), flush=True)
    return 1


if __name__ == '__main__':
    sys.exit(main())
