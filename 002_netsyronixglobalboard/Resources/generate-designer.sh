#!/usr/bin/env bash
# Regenerates Resource.Designer.cs from Resources/ and Properties/AndroidManifest.xml with Debian's
# aapt (apt-get install aapt android-framework-res; another android.jar can be given in ANDROID_JAR).
# As Xamarin.Android does, files (and @drawable/... references to them) are handed to aapt with
# lower-cased names, and the designer keeps each file's own case (FileListCell.xml ->
# Resource.Layout.FileListCell).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
manifest=$(dirname "$here")/Properties/AndroidManifest.xml
android_jar=${ANDROID_JAR:-/usr/share/android-framework-res/framework-res.apk}
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT

for dir in "$here"/*/; do
    type=$(basename "$dir")
    mkdir -p "$tmp/res/$type"
    for file in "$dir"*; do
        target="$tmp/res/$type/$(basename "$file" | tr 'A-Z' 'a-z')"
        case "$file" in
            *.xml) sed -E 's#(@(drawable|layout|menu|mipmap|xml)/)([A-Za-z0-9_]+)#\1\L\3#g' "$file" > "$target" ;;
            *) cp "$file" "$target" ;;
        esac
    done
done
mkdir "$tmp/gen"
aapt package -f -m -J "$tmp/gen" -M "$manifest" -S "$tmp/res" -I "$android_jar"

python3 - "$tmp/gen/net/syronix/globalboard/R.java" "$here" > "$here/Resource.Designer.cs" <<'PY'
import os, re, sys
r_java, res_dir = sys.argv[1], sys.argv[2]
names = {'attr': 'Attribute', 'anim': 'Animation', 'array': 'Array', 'bool': 'Boolean',
         'dimen': 'Dimension', 'integer': 'Integer'}
# Original case of file-based resources, keyed by the lower-cased name aapt saw.
file_case = {}
for d in os.listdir(res_dir):
    if os.path.isdir(os.path.join(res_dir, d)) and d.split('-')[0] != 'values':
        for f in os.listdir(os.path.join(res_dir, d)):
            base = f.split('.')[0]
            file_case[(d.split('-')[0], base.lower())] = base
classes = {}
for type_, body in re.findall(r'public static final class (\w+) \{(.*?)\n    \}', open(r_java).read(), re.S):
    if 'int[]' in body:
        sys.exit('styleable arrays are not handled')
    fields = [(file_case.get((type_, n), n), int(v, 16)) for n, v in re.findall(r'public static final int (\w+)=0x([0-9a-f]+);', body)]
    classes[names.get(type_, type_[0].upper() + type_[1:])] = sorted(fields, key=lambda f: (f[0].lower(), f[0]))
out = ['#pragma warning disable 1591', '', 'namespace net.syronix.globalboard', '{',
       '\t[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]',
       '\tpublic partial class Resource', '\t{', '\t\tstatic Resource()', '\t\t{',
       '\t\t\tglobal::Android.Runtime.ResourceIdManager.UpdateIdValues();', '\t\t}']
for cls in sorted(classes):
    out += ['', '\t\tpublic class ' + cls, '\t\t{']
    for name, value in classes[cls]:
        out += ['\t\t\t', '\t\t\t// aapt resource value: 0x%x' % value, '\t\t\tpublic const int %s = %d;' % (name, value)]
    if classes[cls]:
        out.append('\t\t\t')
    out += ['\t\t\tstatic %s()' % cls, '\t\t\t{', '\t\t\t\tglobal::Android.Runtime.ResourceIdManager.UpdateIdValues();',
            '\t\t\t}', '', '\t\t\tprivate %s()' % cls, '\t\t\t{', '\t\t\t}', '\t\t}']
out += ['\t}', '}', '#pragma warning restore 1591']
print('\n'.join(out))
PY
