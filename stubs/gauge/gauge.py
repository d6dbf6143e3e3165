#!/usr/bin/env python3
"""Stand-in for the QN gauges and their FTDI adapters: several gauges behind a
dongle (PID E691) and one gauge on a cable (PID E690), each on the device side of a socat pty
pair, speaking the framings of QNDonglePort and QNCablePort. Started by stubs/gauge/start.

Control lines (standard input or the --control FIFO):
  online <serial|index>   the gauge sends an online record unasked (index: dongle gauges first)
  show                    prints every gauge's state
Every state change is printed as one line on standard output."""
import argparse
import os
import random
import select
import sys
import time
import tty

FLASH = 1 << 24        # 16 MiB per gauge, erased = 0xFF
ONLINE = 0xC1          # command byte of an online record
TIMEOUT = 0.5          # a frame not complete after this is dropped


def say(text):
    print(text, flush=True)


def sn_str(u, h, l):
    """What SerialNumber.ToString prints."""
    if u & 0x80:
        return str(l + ((h & 3) << 8) + 1000 * (h >> 2) + 100000 * (u & 0x7F))
    return str((u >> 4) * 100 + l + ((u & 15) * 100 + h) * 1000)


def csum(body):
    s = sum(body)
    return bytes([(s >> 8) & 0xFF, s & 0xFF])


def hexs(data):
    return ' '.join('%02X' % b for b in data)


class Gauge:
    def __init__(self, link, spec):
        sn, typ, sw, hw = spec.split(':')
        v = int(sn, 16)
        self.sn = bytes([v >> 16 & 255, v >> 8 & 255, v & 255])
        self.type, self.sw, self.hw = int(typ), int(sw), int(hw)
        self.name = '%s %s' % (link, sn_str(*self.sn))
        self.language, self.contrast, self.lock, self.rate = 1, 8, 0, 0
        self.flash = bytearray(b'\xff') * FLASH
        self.written = 0
        self.records = 0

    def set(self, key, d):
        if not d:
            say('%s %s: no data, ignored' % (self.name, key))
            return
        setattr(self, key, d[0])
        say('%s %s %d' % (self.name, key, d[0]))

    def show(self):
        return ('%s serial %s type %d sw %d hw %d language %d contrast %d lock %d rate %d '
                'flash-written %d' % (self.name, self.sn.hex().upper(), self.type, self.sw,
                                      self.hw, self.language, self.contrast, self.lock,
                                      self.rate, self.written))

    def command(self, cmd, d):
        """Handles one command; returns the reply data, or None when nothing is answered."""
        if cmd == 0xB0:
            return bytes([self.type, self.sw, self.hw])
        if cmd == 0xBA:
            return self.sn
        if cmd == 0x59:
            return bytes([self.language])
        if cmd == 0xA1:
            return bytes([self.rate])
        if cmd in (0xE3, 0xE4) and len(d) < 3 + (cmd == 0xE4):
            say('%s flash command %02X too short, ignored' % (self.name, cmd))
        elif cmd == 0xE4:
            a = d[0] << 16 | d[1] << 8 | d[2]
            return bytes(self.flash[(a + i) % FLASH] for i in range(d[3]))
        elif cmd == 0xE3:
            a, data = d[0] << 16 | d[1] << 8 | d[2], d[3:]
            for i, b in enumerate(data):
                self.flash[(a + i) % FLASH] = b
            self.written += len(data)
            say('%s flash write 0x%06X..0x%06X %d bytes' % (self.name, a, a + len(data) - 1, len(data)))
        elif cmd == 0x5A:
            self.set('language', d)
        elif cmd == 0xA6:
            self.set('contrast', d)
        elif cmd == 0xE5:
            self.set('lock', d)
        elif cmd == 0xA2:
            self.set('rate', d)
        elif cmd == 0xEE:
            say('%s online record acknowledged' % self.name)
        else:
            say('%s unknown command %02X data %s, acknowledged only' % (self.name, cmd, hexs(d)))
        return None

    def record(self, n):
        """Data of an online record: counter, time of day, a reading in um (and the serial
        first on the cable, where readOnline takes bytes 2..4 as the serial)."""
        self.records += 1
        t = time.localtime()
        um = random.randint(20, 3000)
        d = bytes([self.records >> 8 & 255, self.records & 255, t.tm_hour, t.tm_min, t.tm_sec,
                   um >> 16, um >> 8 & 255, um & 255])
        return self.sn + d + bytes([self.type]) if n == 12 else d


class Link:
    """One adapter: the device side of a pty pair and a byte buffer parsed into frames."""

    def __init__(self, kind, path, gauges):
        self.kind, self.gauges = kind, gauges
        self.fd = os.open(path, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK)
        tty.setraw(self.fd)
        self.buf = bytearray()
        self.last = 0.0
        self.armed = False     # dongle: preamble echoed, a frame may start
        self.filter = 'off'

    def send(self, data):
        data, end = bytes(data), time.time() + 1
        while data and time.time() < end:
            try:
                data = data[os.write(self.fd, data):]
            except BlockingIOError:
                select.select([], [self.fd], [], 0.05)
        if data:
            say('%s output stalled, %d bytes dropped' % (self.kind, len(data)))

    def reply(self, g, cmd, data):
        if self.kind == 'dongle':
            body = bytes([len(data)]) + g.sn + bytes([cmd]) + data
            self.send(b'\xaa' + body + csum(body))
        else:
            body = bytes([len(data), cmd]) + data
            self.send(body + csum(body))

    def online(self, g):
        n = 8 if self.kind == 'dongle' else 12
        data = g.record(n)
        if self.kind == 'dongle':
            body = bytes([n]) + g.sn + bytes([ONLINE]) + data
            frame = b'\xaa' + body + csum(body)
        else:
            body = bytes([n, ONLINE]) + data
            frame = body + csum(body)
        self.send(frame)
        say('%s online record #%d sent: %s' % (g.name, g.records, hexs(frame)))

    def readable(self):
        try:
            data = os.read(self.fd, 4096)
        except (BlockingIOError, OSError):
            return
        self.buf += data
        self.last = time.time()
        self.parse_dongle() if self.kind == 'dongle' else self.parse_cable()

    def tick(self):
        """Drops a frame left incomplete; on the cable a lone 0xAA is a preamble and echoed."""
        if self.buf and time.time() - self.last > TIMEOUT:
            if self.kind == 'cable' and self.buf == b'\xaa':
                self.send(b'\xaa')
            else:
                say('%s incomplete frame dropped: %s' % (self.kind, hexs(self.buf)))
            self.buf.clear()
            self.armed = False

    def bad(self, what, n):
        say('%s %s, dropped: %s' % (self.kind, what, hexs(self.buf[:n])))
        del self.buf[:n]

    def parse_dongle(self):
        buf = self.buf
        while buf:
            if buf[0] == 0xAA:                  # preamble, also where a frame should start
                del buf[0]
                self.send(b'\xaa')
                self.armed = True
                continue
            if not self.armed:
                n = buf.find(b'\xaa')
                self.bad('garbage', n if n > 0 else len(buf))
                continue
            need = buf[0] + 7                   # n snU snH snL cmd data[n] sumH sumL
            if len(buf) < need:
                return
            frame = bytes(buf[:need])
            self.armed = False
            if csum(frame[:-2]) != frame[-2:]:
                self.bad('bad checksum, no ack', need)
                continue
            del buf[:need]
            self.send(frame[-2:])
            self.dongle_frame(frame[1:4], frame[4], frame[5:-2])

    def dongle_frame(self, sn, cmd, d):
        if sn == b'\xff\xff\xff':               # the dongle itself
            if cmd == 0xA0 and d:
                self.filter = 'on' if d[0] == 0 else 'off'
                say('dongle adapter filter %s' % self.filter)
            elif cmd == 0xA2 and d:
                say('dongle adapter rate %d' % d[0])
                for g in self.gauges:
                    g.set('rate', d)
            else:
                say('dongle adapter command %02X data %s ignored' % (cmd, hexs(d)))
        elif sn == b'\0\0\0' and cmd == 0xB0:   # broadcast: every gauge answers
            for g in self.gauges:
                self.reply(g, 0xB0, g.command(0xB0, d))
        else:
            g = next((g for g in self.gauges if g.sn == sn), None)
            if g is None:
                say('dongle no gauge with serial %s (command %02X)' % (hexs(sn), cmd))
                return
            r = g.command(cmd, d)
            if r is not None:
                self.reply(g, cmd, r)

    def parse_cable(self):
        buf = self.buf
        while buf:
            if buf[0] != 0xAA:
                n = buf.find(b'\xaa')
                self.bad('garbage', n if n > 0 else len(buf))
                continue
            if len(buf) < 2:
                return                          # lone 0xAA: tick() decides
            if buf[1] == 0xAA:                  # the first was a preamble
                del buf[0]
                self.send(b'\xaa')
                continue
            need = buf[1] + 5                   # 0xAA n cmd data[n] sumH sumL
            if len(buf) < need:
                return
            frame = bytes(buf[:need])
            if csum(frame[1:-2]) != frame[-2:]:
                self.bad('bad checksum, no ack', need)
                continue
            del buf[:need]
            self.send(b'\xee' + frame[-2:])
            g = self.gauges[0]
            r = g.command(frame[2], frame[3:-2])
            if r is not None:
                self.reply(g, frame[2], r)


def main():
    ap = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawTextHelpFormatter)
    ap.add_argument('--dongle', help='device-side pty of the dongle')
    ap.add_argument('--cable', help='device-side pty of the cable')
    ap.add_argument('--control', help='control FIFO (made if missing)')
    ap.add_argument('--dongle-gauge', action='append', metavar='SERIALHEX:TYPE:SW:HW',
                    help='a gauge behind the dongle (repeatable; default 810D2C:3:21:2 and 120507:12:14:3)')
    ap.add_argument('--cable-gauge', metavar='SERIALHEX:TYPE:SW:HW',
                    help='the gauge on the cable (default 821D59:26:7:1)')
    a = ap.parse_args()
    links = []
    try:
        if a.dongle:
            specs = a.dongle_gauge or ['810D2C:3:21:2', '120507:12:14:3']
            links.append(Link('dongle', a.dongle, [Gauge('dongle', s) for s in specs]))
        if a.cable:
            links.append(Link('cable', a.cable, [Gauge('cable', a.cable_gauge or '821D59:26:7:1')]))
    except ValueError as e:
        ap.error('a gauge is SERIALHEX:TYPE:SW:HW, e.g. 810D2C:3:21:2 (%s)' % e)
    gauges = [g for l in links for g in l.gauges]
    inputs = {}
    try:
        os.fstat(0)
        inputs[0] = b''
    except OSError:
        pass
    if a.control:
        if not os.path.exists(a.control):
            os.mkfifo(a.control)
        inputs[os.open(a.control, os.O_RDWR | os.O_NONBLOCK)] = b''   # O_RDWR: never EOF

    def control(line):
        w = line.split()
        if w[:1] == ['show']:
            for l in links:
                if l.kind == 'dongle':
                    say('dongle adapter filter %s' % l.filter)
                for g in l.gauges:
                    say(g.show())
        elif w[:1] == ['online'] and len(w) == 2:
            g = next((g for g in gauges if g.name.split()[1] == w[1]), None)
            if g is None and w[1].isdigit() and int(w[1]) < len(gauges):
                g = gauges[int(w[1])]
            if g is None:
                say('online: no gauge %s' % w[1])
            else:
                next(l for l in links if g in l.gauges).online(g)
        elif w:
            say('unknown control line: %s (use: online <serial|index>, show)' % line.strip())

    say('ready: %s, control %s' % (', '.join('%s %d' % (l.kind, len(l.gauges)) for l in links) or 'no links',
                                  a.control or 'stdin only'))
    control('show')
    byfd = {l.fd: l for l in links}
    while True:
        r, _, _ = select.select(list(byfd) + list(inputs), [], [], 0.1)
        for fd in r:
            if fd in byfd:
                byfd[fd].readable()
                continue
            try:
                data = os.read(fd, 4096)
            except (BlockingIOError, OSError):
                continue
            if not data:                       # standard input closed: keep serving
                del inputs[fd]
                continue
            inputs[fd] += data
            *lines, inputs[fd] = inputs[fd].split(b'\n')
            for line in lines:
                control(line.decode('ascii', 'replace'))
        for l in links:
            l.tick()


if __name__ == '__main__':
    try:
        main()
    except KeyboardInterrupt:
        pass
