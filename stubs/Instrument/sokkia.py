#!/usr/bin/env python3
# Stand-in for a Sokkia total station on a serial line (the instrument itself is not part of the
# program). It opens a pseudo-terminal pair, prints the path of the end the program opens as its
# serial port, and then answers the commands of the Sokkia driver
# (009_JaltaRa/src/DataRecorder/InstrumentSokkia.cs):
#   "/Dc ddd.mmss" CR LF   set the horizontal circle to read that angle where the telescope points
#   "Ea" CR LF             measure: answers "site,r1,r2,ht,sd,va,ha" CR LF, the slope distance in
#                          metres and the angles as ddd.mmss, the fields the driver reads
# Where the telescope points comes from the caller on standard input, one line a pointing:
#   aim <direction> <zenith> <slope>   (raw horizontal direction and zenith angle in degrees,
#                                       slope distance in metres; answered "ok")
# Every line the program sends is echoed on standard output as "rx <line>". The stand-in ends
# when standard input closes.
# A pseudo-terminal has no modem lines; Mono's SerialPort sets DTR and RTS when it opens a port,
# so the program's side runs with ptymodem.so preloaded (see ptymodem.c beside this file).
import os
import select
import sys
import tty

aim = None      # (direction, zenith, slope)
zero = 0.0      # raw direction where the horizontal circle reads 0


def packed(deg):
    # Decimal degrees to ddd.mmss, to the whole second.
    deg %= 360.0
    d = int(deg)
    m = int((deg - d) * 60)
    s = int(round(((deg - d) * 60 - m) * 60))
    if s == 60:
        s, m = 0, m + 1
    if m == 60:
        m, d = 0, (d + 1) % 360
    return "%d.%02d%02d" % (d, m, s)


def unpacked(text):
    value = float(text)
    d = int(value)
    rest = round((value - d) * 10000)
    return d + (rest // 100) / 60.0 + (rest % 100) / 3600.0


def answer(line):
    global zero
    if line.startswith("/Dc") and aim is not None:
        zero = aim[0] - unpacked(line[3:].strip())
    elif line == "Ea" and aim is not None:
        direction, zenith, slope = aim
        return "0,0,0,0.000,%.3f,%s,%s\r\n" % (slope, packed(zenith), packed(direction - zero))
    return None


def main():
    global aim
    master, slave = os.openpty()
    tty.setraw(slave)
    print(os.ttyname(slave), flush=True)
    received = b""
    while True:
        ready, _, _ = select.select([master, sys.stdin], [], [])
        if sys.stdin in ready:
            command = sys.stdin.readline()
            if not command:
                break
            words = command.split()
            if len(words) == 4 and words[0] == "aim":
                aim = tuple(float(w) for w in words[1:])
                print("ok", flush=True)
        if master in ready:
            received += os.read(master, 1024)
            while b"\n" in received:
                raw, received = received.split(b"\n", 1)
                line = raw.replace(b"\r", b"").decode("ascii", "replace").strip("\x02 ")
                print("rx " + line, flush=True)
                reply = answer(line)
                if reply:
                    os.write(master, reply.encode("ascii"))


main()
