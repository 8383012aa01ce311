#!/usr/bin/env bash
# Makes the files Properties.Resources embeds: the blank placeholder pictures and the two SQLite
# templates SQLiteHelper writes when a database file is missing (Config for config.db, with the area
# chain that AreasConvert shows for AreasID 1, the area of the server's users; msg for
# data\<UserID>_user.db). Run it in this folder; needs python3 and the sqlite3 CLI.
set -e
python3 - <<'PY'
import zlib, struct
def png(w, h, path):
    raw = b''.join(b'\x00' + b'\x00\x00\x00\x00' * w for _ in range(h))
    chunk = lambda t, d: struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    open(path, 'wb').write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0))
                           + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))
png(48, 48, 'logo_48.png'); png(45, 45, 'defalutHead_man45.png'); png(45, 45, 'defalutHead_woman45.png')
PY
rm -f Config.db msg.db
sqlite3 Config.db "CREATE TABLE T_LOGIN(ID TEXT, Account TEXT, AccountPassword TEXT, LastLoginDateTime DATETIME, IsAutoLogin BOOL, IsRemember BOOL);
CREATE TABLE T_Areas(Area_ID INTEGER, Parent_ID INTEGER, Area_Name TEXT, Area_Type INTEGER, Special INTEGER);
INSERT INTO T_Areas VALUES(1, 2, '西湖区', 2, 0), (2, 3, '杭州市', 1, 0), (3, 0, '浙江省', 0, 0);"
sqlite3 msg.db "CREATE TABLE T_Message(ID TEXT, FromUserID TEXT, ToUserID TEXT, MessageContent TEXT, IsReader BOOL, SendDate DATETIME);
CREATE TABLE T_TaskPaper(ID TEXT, SchoolID TEXT, PaperID TEXT, ToUserID TEXT, PaperTitle TEXT, Description TEXT, IsReader BOOL, SendDate DATETIME);"
