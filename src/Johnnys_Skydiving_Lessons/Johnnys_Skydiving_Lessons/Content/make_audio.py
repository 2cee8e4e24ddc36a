#!/usr/bin/env python3
# Writes placeholder XACT banks for the game: audio.xgs (categories Default, Plane and Wind),
# "Wave Bank.xwb" (one short silent 16-bit mono PCM wave for each cue) and "Sound Bank.xsb"
# (one cue for each name; the continuous ones loop until stopped). Run it in this folder.
import struct

categories = ["Default", "Plane", "Wind"]
# cue name, category index, loops until stopped
cues = [("track0", 0, True), ("titlemusic", 0, True), ("fx_plane", 1, True), ("fx_wind", 2, True),
        ("click", 0, False), ("win", 0, False), ("catch", 0, False), ("parachute", 0, False), ("thud", 0, False)]
RATE = 22050
WAVE = bytes(RATE)  # half a second of silence, 16-bit mono
VOLUME_0DB = 0xB4

def xgs():
    head_size = 77
    cats = b"".join(struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0, VOLUME_0DB, 0) for c in categories)
    names = b"".join(c.encode() + b"\0" for c in categories)
    cats_at, names_at = head_size, head_size + len(cats)
    head = struct.pack("<4sHHHIIB", b"XGSF", 0, 42, 0, 0, 0, 3)
    head += struct.pack("<7H", len(categories), 0, 0, 0, 0, 0, 0)
    head += struct.pack("<11I", cats_at, 0, 0, 0, 0, 0, names_at, 0, 0, 0, 0)
    return head + cats + names

def xwb():
    count = len(cues)
    data_at = 8 + 4 + 5 * 8
    data = struct.pack("<ii64siii", 0, count, b"Wave Bank", 24, 0, 4)
    meta_at = data_at + len(data)
    wave_format = (0 | 1 << 2 | RATE << 5 | 2 << 23 | 1 << 31) - (1 << 32)
    meta = b"".join(struct.pack("<iiiiii", 0, wave_format, i * len(WAVE), len(WAVE), 0, 0) for i in range(count))
    play_at = meta_at + len(meta)
    play = WAVE * count
    segments = [(data_at, len(data)), (meta_at, len(meta)), (0, 0), (0, 0), (play_at, len(play))]
    head = struct.pack("<4sii", b"WBND", 46, 44) + b"".join(struct.pack("<ii", o, l) for o, l in segments)
    return head + data + meta + play

def xsb():
    head_size = 74
    bank_names_at = head_size
    bank_names = b"Wave Bank".ljust(64, b"\0")
    names = b"".join(c[0].encode() + b"\0" for c in cues)
    names_at = bank_names_at + len(bank_names)
    simple_at = names_at + len(names)
    sounds_at = simple_at + 5 * len(cues)
    simple, sounds = b"", b""
    for track, (name, category, loops) in enumerate(cues):
        at = sounds_at + len(sounds)
        simple += struct.pack("<BI", 0, at)
        if loops:
            clip_at = at + 10 + 9
            sounds += struct.pack("<BHBhBHB", 1, category, VOLUME_0DB, 0, 0, 0, 1)
            sounds += struct.pack("<BIHH", VOLUME_0DB, clip_at, 0, 0)
            sounds += struct.pack("<BIHBBHBBHH", 1, 1, 0, 0, 0, track, 0, 255, 0, 0)
        else:
            sounds += struct.pack("<BHBhBHHB", 0, category, VOLUME_0DB, 0, 0, 0, track, 0)
    head = struct.pack("<4sHHHIIB", b"SDBK", 0, 43, 0, 0, 0, 1)
    head += struct.pack("<HHHHBHHH", len(cues), 0, 0, len(cues), 1, len(cues), len(names), 0)
    head += struct.pack("<10I", simple_at, 0, names_at, 0, 0, 0, bank_names_at, 0, 0, sounds_at)
    return head + bank_names + names + simple + sounds

for file_name, bank in (("audio.xgs", xgs()), ("Wave Bank.xwb", xwb()), ("Sound Bank.xsb", xsb())):
    with open(file_name, "wb") as f:
        f.write(bank)
