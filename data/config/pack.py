#!/usr/bin/env python3
"""Packs the plain config tables data/config/NAME.json into data/StreamingAssets/config0.dat, the file
GameConfig reads (GameConfig.InitConfRefDic and GetConfig): for each table one byte the name's length, the
name, a little-endian int32 length and that many bytes of the table's UTF-8 JSON in LZF form (written as
LZF literal runs, which LZF.DecompressBytes reads as they are). config1.dat and config2.dat, the other test
groups' files, stay empty, so every group reads config0.dat. Run after changing a table: python3 data/config/pack.py
"""
import glob, json, os, struct

HERE = os.path.dirname(os.path.abspath(__file__))
OUT = os.path.join(HERE, '..', 'StreamingAssets')

def lzf_literal(data):
    out = bytearray()
    for i in range(0, len(data), 32):
        run = data[i:i + 32]
        out.append(len(run) - 1)
        out += run
    return bytes(out)

def main():
    pack = bytearray()
    for path in sorted(glob.glob(os.path.join(HERE, '*.json'))):
        name = os.path.splitext(os.path.basename(path))[0].encode('utf-8')
        with open(path, encoding='utf-8') as f:
            table = json.load(f)  # checks the table is JSON
        body = lzf_literal(json.dumps(table, ensure_ascii=False, separators=(',', ':')).encode('utf-8'))
        pack += bytes([len(name)]) + name + struct.pack('<i', len(body)) + body
    with open(os.path.join(OUT, 'config0.dat'), 'wb') as f:
        f.write(pack)
    for group in (1, 2):
        open(os.path.join(OUT, 'config%d.dat' % group), 'wb').close()

if __name__ == '__main__':
    main()
