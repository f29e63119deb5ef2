#!/usr/bin/env python3
"""STAND-IN for the hardware boards the control panel talks to; it is not firmware of the product.

One process plays three boards, following ../shared/protocol.md:
- the autopilot (USB HID): reached over a Unix socket ($BOARDS_SOCKET) by the stand-in Windows
  API library (stubs/winapi.c), which carries each 65-byte HID report; it keeps settings pages,
  streams live data of a simulated flight, records and serves the flight log, keeps OSD firmware
  blocks and enters DFU mode on the bootloader command;
- the ground station (serial): a pty linked at $BOARDS_GS_LINK;
- the IMU board (serial): a pty linked at $BOARDS_IMU_LINK.
The stand-in dfu-programmer (stubs/dfu-programmer) flashes the boards over the same socket.
The boards' state is written into $BOARDS_STATE_DIR.

Socket connections; the first byte is the type, numbers are little-endian:
  Q  enumerate: reply u8 n, then n x (vid u16, pid u16); the autopilot is listed in HID mode.
  H  open a handle: u32 device number, u32 access flags; reply u8 1 (opened) or 0. Then requests:
     'a' -> 'A' + 8 x u16 (vid, pid, version, usage page, usage, in, out, feature lengths);
     'r' -> 'R' + u16 length + the next input report of this handle's queue (waits for one);
     'w' + u16 length + an output report for the autopilot (no reply).
  D  dfu-programmer: cpu name + '\n', then an op byte:
     'E' erase the flash image;
     'F' + u32 segment count + count x (u32 address, u32 length, data): write, then run.
     Reply u8: 1 = done, 0 = no device present (not in DFU mode), 2 = beyond the flash size.
"""
import asyncio
import json
import math
import os
import random
import signal
import struct
import sys
import time
from collections import deque
from types import SimpleNamespace

SOCKET = os.environ.get('BOARDS_SOCKET', '/tmp/autopilot-boards.sock')
GS_LINK = os.environ.get('BOARDS_GS_LINK', '/dev/ttyACM90')
IMU_LINK = os.environ.get('BOARDS_IMU_LINK', '/dev/ttyUSB90')
STATE_DIR = os.environ.get('BOARDS_STATE_DIR', '/tmp/autopilot-boards-state')

VID, PID = 0x03EB, 0x204F
GENERIC_READ = 0x80000000
DEVICE_INFO = b'A' + struct.pack('<8H', VID, PID, 0x0100, 0xFF00, 1, 65, 65, 0)
QUEUE_MAX = 32
PAGE_GET_IDS = range(20, 69, 3)          # get ids of the 17 settings pages; set = get+1, data = get+2
VERSIONS_GET = 20
# The OSD screens' layouts as the firmware starts with them: per item x, y with its flags in the
# high bits (pp_telemetry_layout's report layout, get ids 65 and 68).
OSD_LAYOUT = bytes([32, 32, 56, 32, 6, 32, 0, 41, 4, 35, 28, 41, 26, 35, 128, 47, 6, 3, 156, 47, 24, 3,
                    12, 33, 54, 1, 12, 48, 54, 16, 6, 35, 77, 51, 96, 51, 96, 53, 96, 56, 105, 56, 113,
                    56, 28, 51, 122, 54, 91, 55, 91, 56, 31, 35, 30, 3])
AP_VERSION = bytes([2, 1, 7, 14, 3, 12])  # pp_versions P1..P6: 2.1.7, 14.03.2012
GS_VERSION = '1,0,5,15,06,2012'           # $GSSTA fields 12-17: version and date
LOG_SIZE, LOG_START, LOG_INTERVAL = 2 * 1024 * 1024, 65536, 0.5
LOG_PACKETS = 34953                       # 60-byte packets covering the log memory
SAMPLE = struct.Struct('<IBIfBBHBffhHhhhhBBBHHhHhhbhbbbHBB8bB')   # dumpsampletype, 72 bytes
TM_AP = struct.Struct('<iiiiHhhhHhhhBBhHHHHHbhHBBHh7x')             # tm_ap_report_type, 64 bytes
START_LAT, START_LON, START_ALT = 55.75, 37.62, 150.0
PRERECORDED = 300.0                       # seconds of flight already in the log at start
MAG_CENTER, MAG_HALF = (-100, -60, -125), (380, 490, 390)   # the compass's true offsets/scales
CURRENT_ZERO, SPEED_BASE, ALT_BASE = 1200, 20000, 52756     # ADC zero readings
MAG_INCLINATION = 70.0
VECTORS = ('roll_min', 'roll_max', 'pitch_min', 'pitch_max', 'throttle_min', 'throttle_max')

loop = None
tasks = set()


def spawn(coro):
    """Starts a task and keeps a reference to it until it ends."""
    t = asyncio.ensure_future(coro)
    tasks.add(t)
    t.add_done_callback(tasks.discard)
    return t


def save(name, data):
    """Writes one state file atomically (bytes as they are, anything else as JSON)."""
    path = os.path.join(STATE_DIR, name)
    if not isinstance(data, (bytes, bytearray)):
        data = json.dumps(data, indent=1).encode()
    with open(path + '.tmp', 'wb') as fh:
        fh.write(data)
    os.replace(path + '.tmp', path)


def clamp(v, lo, hi):
    return max(lo, min(hi, int(round(v))))


def s16(v):
    return clamp(v, -32768, 32767)


def u16(v):
    return clamp(v, 0, 65535)


def to_body(v, yaw, pitch, roll):
    """Expresses an earth-frame vector in body axes (R^T v for R = Rz(yaw) Ry(pitch) Rx(roll))."""
    x, y, z = v
    cy, sy, cp, sp, cr, sr = (math.cos(yaw), math.sin(yaw), math.cos(pitch), math.sin(pitch),
                              math.cos(roll), math.sin(roll))
    x, y = cy * x + sy * y, -sy * x + cy * y
    x, z = cp * x - sp * z, sp * x + cp * z
    y, z = cr * y + sr * z, -sr * y + cr * z
    return x, y, z


# ***** the simulated flight *****

def flight(t):
    """The aircraft t seconds into the flight. It circles, clockwise and about once a minute, a
    point 250 m north and 150 m east of the start point (the base) at 300 m radius, so the
    distance to the base swings between ~10 and ~590 m."""
    w = 2 * math.pi
    ang = w * t / 60 + 0.1 * math.sin(w * t / 20)         # position on the circle, from north
    rate = w / 60 + 0.1 * w / 20 * math.cos(w * t / 20)    # rad/s, so the speed varies
    north, east = 250 + 300 * math.cos(ang), 150 + 300 * math.sin(ang)
    f = SimpleNamespace(t=t)
    f.lat = START_LAT + north / 111320
    f.lon = START_LON + east / (111320 * math.cos(math.radians(START_LAT)))
    f.alt = START_ALT + 80 + 15 * math.sin(w * t / 45)
    f.dz = f.alt - START_ALT
    f.speed = 300 * rate * 3.6                              # km/h over ground
    f.airspeed = f.speed + 6 + 4 * math.sin(w * t / 17)     # km/h
    f.heading = (math.degrees(ang) + 90) % 360
    f.turn_rate = math.degrees(rate)                        # deg/s
    f.distance = math.hypot(north, east)
    f.azimuth = math.degrees(math.atan2(-east, -north)) % 360   # from the aircraft to the base
    f.bearing = (f.azimuth - f.heading + 180) % 360 - 180       # relative to the heading
    f.roll = math.degrees(math.atan((f.speed / 3.6) ** 2 / (9.81 * 300))) + 5 * math.sin(w * t / 7)
    f.pitch = 3 + 5 * math.sin(w * t / 9)
    f.roll_rate, f.pitch_rate = 5 * w / 7 * math.cos(w * t / 7), 5 * w / 9 * math.cos(w * t / 9)
    f.v1 = 12.4 - 1.4 * (t % 1800) / 1800                   # batteries slowly running down
    f.v2 = 11.8 - 0.9 * (t % 1800) / 1800
    f.v3 = 5.02 + 0.03 * math.sin(w * t / 30)
    f.throttle = 55 + 25 * math.sin(w * t / 13)             # percent
    f.current = 2 + 0.1 * f.throttle                        # A
    f.mah = int(t * 7.5 / 3.6)
    f.temp = 22 + 3 * math.sin(w * t / 600)
    f.sats = 9 + round(math.sin(w * t / 97))
    f.rpm = 4000 + 60 * f.throttle
    # Receiver pulse widths in µs: roll, pitch, throttle, yaw, two knobs, two switches (5 and 3
    # positions).
    f.ppm = [1500 + 450 * math.sin(w * t / 6), 1500 + 400 * math.sin(w * t / 9 + 1),
             1050 + 9 * f.throttle, 1500 + 350 * math.sin(w * t / 11),
             1500 + 450 * math.sin(w * t / 15), 1500 + 450 * math.sin(w * t / 23),
             1050 + 225 * (int(t / 6) % 5), 1050 + 450 * (int(t / 8) % 3)]
    return f


def new_report(rid, fmt='', *values):
    """A 65-byte input report: IN[0] = 0, IN[1] = id, then fmt packed from IN[2] (P1)."""
    b = bytearray(65)
    b[1] = rid
    if fmt:
        struct.pack_into('<' + fmt, b, 2, *values)
    return b


def put(b, p, fmt, *values):
    """Packs values at page offset P[p], which is IN[p + 1]."""
    struct.pack_into('<' + fmt, b, p + 1, *values)


class ReportQueue:
    """Input reports waiting for one open read handle. Live reports give way when it is full;
    answers to commands wait for room (up to 3 s, after which the queue counts as stalled)."""

    def __init__(self):
        self.items = deque()          # (live, report)
        self.event = asyncio.Event()
        self.stalled = self.closed = False

    def wake(self):
        self.event.set()
        self.event = asyncio.Event()

    def drop_live(self):
        old = next((x for x in self.items if x[0]), None)
        if old:
            self.items.remove(old)
        return old is not None

    def put_live(self, rep):
        if len(self.items) < QUEUE_MAX or self.drop_live():
            self.items.append((True, rep))
            self.wake()

    async def put(self, rep):
        deadline = loop.time() + 3
        while len(self.items) >= QUEUE_MAX and not self.closed and not self.drop_live():
            if self.stalled or loop.time() >= deadline:
                self.stalled = True
                self.items.popleft()
                break
            try:
                await asyncio.wait_for(self.event.wait(), deadline - loop.time())
            except asyncio.TimeoutError:
                pass
        self.items.append((False, rep))
        self.wake()

    async def get(self):
        while not self.items:
            await self.event.wait()
        self.stalled = False
        rep = self.items.popleft()[1]
        self.wake()
        return rep


# ***** the autopilot *****

class Autopilot:
    cpu, flash_size, firmware_file = 'at90usb1287', 128 * 1024, 'autopilot_firmware.bin'

    def __init__(self):
        self.mode = 'hid'                      # 'hid' or 'dfu'
        self.firmware = bytearray(b'\xff' * self.flash_size)
        self.writers = set()                   # every open H connection
        self.queues = []                       # the read handles' input queues
        self.reply_lock = asyncio.Lock()
        self.burst = None                      # the log download in progress
        self.erasing = False
        self.pages = {g: bytearray(58) for g in PAGE_GET_IDS}
        self.pages[VERSIONS_GET][0:6] = AP_VERSION
        self.pages[65][0:56] = self.pages[68][0:56] = OSD_LAYOUT
        self.osd = bytearray(b'\xff' * 8192)
        # Calibration as the device keeps it (see calibration.json).
        self.mag_min = [c - h for c, h in zip(MAG_CENTER, MAG_HALF)]
        self.mag_max = [c + h for c, h in zip(MAG_CENTER, MAG_HALF)]
        self.current_zero = CURRENT_ZERO
        self.ppm_min, self.ppm_mid, self.ppm_max = [2100] * 8, [3000] * 8, [3900] * 8  # µs x 2
        self.ppm_loss_min, self.ppm_loss_max = [1800] * 8, [4200] * 8
        # Stick vectors: per control, each channel's width at the two ends of the stick.
        self.vectors = {k: [3000] * 6 for k in VECTORS}
        for ch, name in enumerate(('roll', 'pitch', 'throttle')):
            self.vectors[name + '_min'][ch], self.vectors[name + '_max'][ch] = 2100, 3900
        # Flight log: erased memory with PRERECORDED seconds of flight already in it.
        self.log = bytearray(b'\xff' * LOG_SIZE)
        self.samples, self.flight_no, self.log_dirty = 0, 1, False
        # Recording stops after an erase (the aircraft is taken to be on the ground); the next
        # run of the stand-in is the next flight.
        self.recording = True
        while self.samples * LOG_INTERVAL < PRERECORDED:
            self.record(self.samples * LOG_INTERVAL)
        for name in (self.firmware_file, 'osd_firmware.bin', 'log.bin'):
            self.save(name)
        self.save('autopilot_pages.json')
        self.save('calibration.json')

    def save(self, name):
        data = {self.firmware_file: self.firmware, 'osd_firmware.bin': self.osd,
                'log.bin': self.log}.get(name)
        if name == 'autopilot_pages.json':
            data = {str(g): p.hex() for g, p in self.pages.items()}
        elif name == 'calibration.json':
            data = {'compass_min': self.mag_min, 'compass_max': self.mag_max,
                    'current_zero': self.current_zero, 'ppm_min': self.ppm_min,
                    'ppm_mid': self.ppm_mid, 'ppm_max': self.ppm_max, 'ppm_vectors': self.vectors}
        save(name, data)

    # --- the live stream ---

    def controls(self, f):
        """Switch positions, autopilot state and the decoded sticks (-100..100) from the
        calibrated ranges and vectors."""
        w = [round(x * 2) for x in f.ppm]

        def position(ch, top):
            lo, hi = self.ppm_min[ch], self.ppm_max[ch]
            return clamp(top * (w[ch] - lo) / max(1, hi - lo), 0, top)

        def decode(name):
            lo, hi = self.vectors[name + '_min'], self.vectors[name + '_max']
            ch = max(range(6), key=lambda i: abs(hi[i] - lo[i]))
            if hi[ch] == lo[ch]:
                return 0
            return clamp(-100 + 200 * (w[ch] - lo[ch]) / (hi[ch] - lo[ch]), -100, 100)

        c = SimpleNamespace(widths=w, pos=position(6, 4), pos2=position(7, 2))
        c.action = (0, 2, 5, 3, 1)[c.pos]            # none, assist, cruise control, RTH, OSD screen
        c.state = (0x00, 0x02, 0x42, 0x06, 0x02)[c.pos]
        c.active = 0x200 if c.pos == 3 else 0        # RTH forced on
        c.action2 = c.pos2
        c.throttle, c.roll, c.pitch = decode('throttle'), decode('roll'), decode('pitch')
        return c

    def live_reports(self, t):
        f = flight(t)
        c = self.controls(f)
        reps = []
        # cp_gps: gps_report_type (56 bytes) from P1; lat/lon in minutes, angles in radians, speed km/h.
        reps.append(new_report(172, '4B12fI', 60, 1, 2, f.sats, START_LAT * 60, START_LON * 60,
                               START_ALT, f.lat * 60, f.lon * 60, f.alt, math.radians(f.heading),
                               math.radians(f.azimuth), f.distance, f.speed, f.dz,
                               math.radians(f.bearing), int(t * 1000) & 0xFFFFFFFF))
        # cp_magnetic: raw X/Y/Z, calibrated min and max, heading (0.1°, shown as 90 - value),
        # inclination.
        field = to_body((math.cos(math.radians(MAG_INCLINATION)), 0, math.sin(math.radians(MAG_INCLINATION))),
                        math.radians(f.heading), math.radians(f.pitch), math.radians(f.roll))
        raw = [s16(c0 + h * m + random.uniform(-2, 2)) for c0, h, m in zip(MAG_CENTER, MAG_HALF, field)]
        heading10 = ((90 - f.heading + 180) % 360 - 180) * 10
        reps.append(new_report(120, '10hb', *raw, *self.mag_min, *self.mag_max, s16(heading10),
                               int(MAG_INCLINATION)))
        # cp_tb_adc / cp_currentsensor: 8 ADC channels @27, zero readings @43, RSSI @49-50.
        tk = 1 + f.temp / 273
        speed_raw = SPEED_BASE + (f.airspeed / 3.6) ** 2 * 1.293 / (2 * tk) * 65536 / 11111.111
        p_base = 111111.0 * ALT_BASE / 65536 + 10555.555
        alt_raw = (p_base / 10 ** ((f.dz + 1.5) / (18400 * tk)) - 10555.555) * 65536 / 111111.0
        rssi = 1.85 + 0.1 * math.sin(t / 5)
        b = new_report(122)
        put(b, 27, '8H3H2B', u16((f.temp + 61.111) / 0.00339), u16(f.v1 * 65536 / 15),
            u16(f.v2 * 65536 / 15), u16(f.v3 * 65536 / 15), u16(speed_raw), u16(alt_raw),
            u16(CURRENT_ZERO + f.current / 0.003814), u16(rssi / 2.56 * 65535),
            SPEED_BASE, ALT_BASE, self.current_zero, clamp(rssi * 100, 0, 255), 4)
        reps.append(b)
        # cp_pyro: IMU angles (0.1°), pyro sensor samples, pyro angles, differences, corrections,
        # "IMU present" and rates (0.1°/s).
        p_roll, p_pitch = f.roll + 1.5 * math.sin(t / 3.1), f.pitch + 1.0 * math.sin(t / 4.3)
        pyro_adc = [32768 + 40 * math.sin(t), 32768 + 30 * math.cos(t), 32768 + 60 * math.sin(t / 2),
                    32768 + 5 * p_pitch, 32768 + 5 * p_roll]
        b = new_report(124, '3h5H4h2b', s16(f.roll * 10), s16(f.pitch * 10), s16(f.heading * 10),
                       *[u16(x) for x in pyro_adc], s16(p_roll * 10), s16(p_pitch * 10),
                       s16((p_roll - f.roll) * 10), s16((p_pitch - f.pitch) * 10),
                       clamp(f.roll - p_roll, -128, 127), clamp(f.pitch - p_pitch, -128, 127))
        put(b, 51, 'B3h', 1, s16(f.roll_rate * 10), s16(f.pitch_rate * 10), s16(f.turn_rate * 10))
        reps.append(b)
        # cp_ppm_*: sub-type 0 (current, min, mid, outputs) and 1 (max, RC-loss range, state).
        outs = [s16(c.widths[i] + (40 * math.sin(t * 1.7) if i < 2 else 0)) for i in range(6)]
        reps.append(new_report(125, 'B8h8h8h6h', 0, *c.widths, *self.ppm_min, *self.ppm_mid, *outs))
        reps.append(new_report(125, 'B8h8h8hBHHBBBB3bBB', 1, *self.ppm_max, *self.ppm_loss_min,
                               *self.ppm_loss_max, c.state, c.active, 0, 1 if c.pos == 4 else 0,
                               c.pos, c.action, 0, c.throttle, c.roll, c.pitch, c.pos2, c.action2))
        # cp_debug: per-channel pulse counters @22, NMEA counters @50, OSD @56, cycles/s @57.
        b = new_report(128)
        put(b, 22, '7B7B7h3hBh', *[50] * 7, *[50] * 7, *[100 + i for i in range(7)], 10, 10, 10,
            25, 980 + random.randint(0, 40))
        reps.append(b)
        return reps

    # --- the flight log ---

    def record(self, t):
        """Writes one log sample of the flight at time t, if there is room."""
        at = LOG_START + SAMPLE.size * self.samples
        if at + SAMPLE.size > LOG_SIZE:
            return
        f = flight(t)
        c = self.controls(f)
        tm = time.gmtime(WALL0 + t)
        mrad = lambda deg: s16(math.radians(deg) * 1000)
        pitch_unit = lambda deg: clamp(math.radians(deg) / 0.012368475014133044, -128, 127)
        self.log[at:at + SAMPLE.size] = SAMPLE.pack(
            self.samples, self.flight_no, tm.tm_mday * 10000 + tm.tm_mon * 100 + tm.tm_year % 100,
            tm.tm_hour * 10000 + tm.tm_min * 100 + tm.tm_sec + (WALL0 + t) % 1, f.sats | 3 << 5,
            c.state, c.active, 0, f.lat * 60, f.lon * 60, s16(f.alt), u16(f.speed * 10),
            mrad(f.heading), mrad(f.heading + random.uniform(-3, 3)), mrad(f.bearing), mrad(f.turn_rate),
            clamp(f.v1 * 10, 0, 255), clamp(f.v2 * 10, 0, 255), clamp(f.v3 * 10, 0, 255),
            u16(f.current * 100), f.mah & 0xFFFF, s16(f.temp * 10), u16(f.airspeed * 10), s16(f.dz + 1.5),
            mrad(f.roll), pitch_unit(f.pitch), mrad(f.roll - 2), pitch_unit(3), clamp(f.throttle, 0, 100),
            clamp(f.throttle + 3, 0, 100), u16(f.rpm / 10), 0, int(LOG_INTERVAL * 10),
            *[clamp((w - 1500) / 4, -128, 127) for w in f.ppm], 123)
        self.samples += 1
        self.log_dirty = True

    async def erase_log(self):
        """Erases the log memory over ~3 s, reporting the address; recording stops."""
        self.erasing = True
        try:
            prev = LOG_START
            for addr in range(LOG_START, LOG_SIZE + 1, 32768):
                self.log[prev:addr] = b'\xff' * (addr - prev)
                prev = addr
                await self.reply(new_report(254, 'I', addr))
                await asyncio.sleep(3 / 62)
            self.log[:] = b'\xff' * LOG_SIZE
            self.samples, self.flight_no, self.log_dirty = 0, (self.flight_no + 1) % 256, False
            self.recording = False
            self.save('log.bin')
            await self.reply(new_report(170, 'I', LOG_SIZE))
        finally:
            self.erasing = False

    def start_burst(self, first, count):
        """Answers a download request; a new request replaces a burst in progress."""
        if self.burst:
            self.burst.cancel()
        count = max(0, min(count, LOG_PACKETS - first))
        self.burst = spawn(self.send_packets(first, count)) if count else None

    async def send_packets(self, first, count):
        try:
            for k in range(first, first + count):
                chunk = self.log[60 * k:60 * k + 60]
                await self.reply(new_report(85, '3s60s', k.to_bytes(3, 'little'), chunk.ljust(60, b'\xff')))
        finally:
            if self.burst is asyncio.current_task():
                self.burst = None

    # --- reports out, commands in ---

    def stream(self, rep):
        for q in self.queues:
            q.put_live(rep)

    async def reply(self, rep):
        """Hands an answer to every read handle, waiting for room in each queue."""
        async with self.reply_lock:
            for q in list(self.queues):
                await q.put(bytes(rep))

    def output(self, out):
        """Processes one output report: OUT[1..4] = 55 AA 55 AA, OUT[5] = command."""
        out = bytes(out).ljust(65, b'\0')
        if out[1:5] != b'\x55\xaa\x55\xaa' or self.mode != 'hid':
            return
        cmd, data = out[5], out[6:64]
        if cmd in self.pages:                                    # get settings
            spawn(self.reply(new_report(cmd + 2, '58s', bytes(self.pages[cmd]))))
        elif cmd - 1 in self.pages and cmd - 1 != VERSIONS_GET:  # set settings
            self.pages[cmd - 1][:] = data
            self.save('autopilot_pages.json')
        elif cmd == 121:                                         # compass min X,Y,Z, max X,Y,Z
            v = struct.unpack_from('<6h', data)
            self.mag_min, self.mag_max = list(v[:3]), list(v[3:])
            self.save('calibration.json')
        elif cmd == 123:                                         # current sensor zero
            self.current_zero = struct.unpack_from('<H', data)[0]
            self.save('calibration.json')
        elif cmd == 126:                                         # stick min, mid, max
            v = struct.unpack_from('<24h', data)
            self.ppm_min, self.ppm_mid, self.ppm_max = list(v[:8]), list(v[8:16]), list(v[16:])
            self.save('calibration.json')
        elif cmd == 127:                                         # stick vectors
            # 12 words of three 10-bit fields (bits 20-29, 10-19, 0-9); field n is channel
            # n % 6 of vector n // 6; a field holds (width - 1000) / 4.
            words = struct.unpack_from('<12I', data)
            fields = [(words[n // 3] >> (10 * (2 - n % 3))) & 1023 for n in range(36)]
            for v, name in enumerate(VECTORS):
                self.vectors[name] = [fields[v * 6 + i] * 4 + 1000 for i in range(6)]
            self.save('calibration.json')
        elif cmd == 0xFE and not self.erasing:                   # erase the log
            spawn(self.erase_log())
        elif cmd == 0xAB:                                        # download log packets
            self.start_burst(*struct.unpack_from('<II', data))
        elif cmd == 0x0F:                                        # OSD firmware block
            pc = struct.unpack_from('<H', data)[0]
            if pc < 256:
                self.osd[32 * pc:32 * pc + 32] = data[2:34]
                self.save('osd_firmware.bin')
            spawn(self.reply(new_report(0x0F, 'HB', pc, 1 if pc < 256 else 0)))
        elif cmd == 0xAA:                                        # bootloader
            self.enter_dfu()

    def enter_dfu(self):
        self.mode = 'dfu'
        if self.burst:
            self.burst.cancel()
        for w in list(self.writers):
            w.close()

    def run(self):
        if self.mode == 'dfu':
            self.mode = 'hid'
            self.flight_no = (self.flight_no + 1) % 256

    async def live_loop(self):
        next_tick, next_sample, next_save = loop.time(), loop.time(), loop.time() + 5
        while True:
            next_tick += 0.1
            await asyncio.sleep(max(0, next_tick - loop.time()))
            now = loop.time()
            if self.mode != 'hid':
                continue
            if not self.burst:                     # the stream pauses during a log download
                for rep in self.live_reports(sim_time()):
                    self.stream(rep)
            if now >= next_sample:
                next_sample = now + LOG_INTERVAL
                if not self.erasing and self.recording:
                    self.record(sim_time())
            if now >= next_save:
                next_save = now + 5
                if self.log_dirty and not self.erasing:
                    self.log_dirty = False
                    self.save('log.bin')


# ***** the ground station and the IMU board (serial, on ptys) *****

class Pty:
    """A pty whose slave is linked at `link`. The master is opened once; the slave stays open
    too, so the program opening and closing the port never gives EIO here. Lines are dropped,
    never half-written, while the program is not reading."""

    def __init__(self, link, on_data=None):
        self.master, self.slave = os.openpty()
        os.set_blocking(self.master, False)
        self.link, self.on_data, self.pending = link, on_data, b''
        if os.path.lexists(link):
            os.unlink(link)
        os.symlink(os.ttyname(self.slave), link)
        loop.add_reader(self.master, self.read)

    def read(self):
        try:
            data = os.read(self.master, 4096)
        except OSError:
            return
        if self.on_data:
            self.on_data(data)

    def write(self, data):
        if self.pending:
            return
        try:
            n = os.write(self.master, data)
        except OSError:
            return
        if n < len(data):
            self.pending = data[n:]
            loop.add_writer(self.master, self.flush)

    def flush(self):
        try:
            n = os.write(self.master, self.pending)
        except BlockingIOError:
            return
        except OSError:
            n = len(self.pending)
        self.pending = self.pending[n:]
        if not self.pending:
            loop.remove_writer(self.master)

    def unlink(self):
        if os.path.islink(self.link) and os.readlink(self.link) == os.ttyname(self.slave):
            os.unlink(self.link)


class Station:
    cpu, flash_size, firmware_file = 'at90usb162', 16 * 1024, 'station_firmware.bin'

    def __init__(self):
        self.mode = 'run'                      # 'run' or 'dfu'
        self.firmware = bytearray(b'\xff' * self.flash_size)
        self.P = bytearray(31)                 # P[1..30] of pp_gs; P[0] unused
        # pp_gs defaults: pan 180° CCW / 0° / 180° CW at 2000/1500/1000 µs, tilt horizontal
        # 1000 µs, vertical 2000 µs, sounds 0, battery alarm 9.0 V, tracking off below 20 m.
        struct.pack_into('<5H5B', self.P, 1, 2000, 1500, 1000, 1000, 2000, 0, 0, 90, 0, 20)
        self.pan_us, self.tilt_us = 1500, 1000
        self.buf = b''
        self.pty = Pty(GS_LINK, self.received)
        save(self.firmware_file, self.firmware)
        self.save_settings()

    def word(self, p):
        return self.P[p] | self.P[p + 1] << 8

    def settings_fields(self):
        """The $GSSTG fields: pan min, med, max, tilt min, max (µs), sound codes, voltage
        (tenths), rc-lost sound, tracking-off distance (m), as pp_gs's properties map them."""
        return [self.word(5), self.word(3), self.word(1), self.word(7), self.word(9),
                self.P[11], self.P[12], self.P[13], self.P[14], self.P[15]]

    def save_settings(self):
        names = ('horzmin', 'horzmed', 'horzmax', 'vertmin', 'vertmax', 'sound_data_bad',
                 'sound_battery_out', 'voltage10', 'sound_rc_lost', 'tracking_off_distance')
        save('station_settings.json', {'P': list(self.P[1:]), 'pan_us': self.pan_us, 'tilt_us': self.tilt_us,
                                       'GSSTG': dict(zip(names, self.settings_fields()))})

    def received(self, data):
        """Collects frames FF id <60 nibbles> FE FA, resynchronising on FF."""
        self.buf += data
        while True:
            i = self.buf.find(b'\xff')
            if i < 0 or len(self.buf) - i < 64:
                self.buf = self.buf[i:] if i >= 0 else b''
                return
            frame = self.buf[i:i + 64]
            if frame[62:64] != b'\xfe\xfa':
                self.buf = self.buf[i + 1:]
                continue
            self.buf = self.buf[i + 64:]
            payload = bytes((lo & 15) | (hi & 15) << 4 for lo, hi in zip(frame[2:62:2], frame[3:62:2]))
            if self.mode == 'run':
                self.frame(frame[1], payload)

    def frame(self, fid, payload):
        width = (payload[0] | payload[1] << 8) / 2        # servo frames: µs x 2
        if fid == 1:
            self.P[1:31] = payload
        elif fid == 2:
            self.pan_us = width
        elif fid == 3:
            self.tilt_us = width
        elif fid == 4:
            self.mode = 'dfu'
            return
        else:
            return
        self.save_settings()

    def angles(self):
        """Pan and tilt in degrees from the servo widths against the calibration."""
        mx, md, mn = self.word(1), self.word(3), self.word(5)
        if self.pan_us >= md:
            pan = 180 * (self.pan_us - md) / max(1, mx - md)
        else:
            pan = -180 * (md - self.pan_us) / max(1, md - mn)
        tilt = 90 * (self.tilt_us - self.word(7)) / max(1, self.word(9) - self.word(7))
        return clamp(pan, -360, 360), clamp(tilt, -180, 180)

    def telemetry(self, t):
        """tm_ap_report_type as the station hears it from the aircraft."""
        f = flight(t)
        return TM_AP.pack(
            int(f.lat * 1e5), int(f.lon * 1e5), int(START_LAT * 1e5), int(START_LON * 1e5),
            u16(f.speed), s16(START_ALT), s16(f.dz), s16(f.heading), u16(f.airspeed), s16(f.dz + 1.5),
            s16(f.heading), s16(f.bearing), 0x02, f.sats | 3 << 4, s16(f.bearing), u16(f.current),
            f.mah & 0xFFFF, u16(f.v1 * 100), u16(f.v2 * 100), u16(f.v3 * 100), clamp(f.pitch, -128, 127),
            s16(f.roll), u16(f.distance), 0, 0, u16(t), s16(f.temp * 10))

    async def lines_loop(self):
        k = 0
        next_tick = loop.time()
        while True:
            next_tick += 0.1
            await asyncio.sleep(max(0, next_tick - loop.time()))
            k += 1
            if self.mode != 'run':
                continue
            t = sim_time()
            lines = []
            if k % 2 == 0:                                  # 5 per second
                pan, tilt = self.angles()
                correct = 58 + random.randint(0, 4)
                volt10 = round(121 + 2 * math.sin(t / 40))
                lines.append('$GSSTA,%d,64,5,2,625,25,%d,%d,0,0,%d,%s' % (
                    correct, pan & 0xFFFF, tilt, volt10, GS_VERSION))
                tm = self.telemetry(t).hex().upper()
                lines += ['$GSTR1,' + tm[:64], '$GSTR2,' + tm[64:]]
            if k % 3 == 0:                                  # ~3 per second
                lines.append('$GSSTG,' + ','.join(str(x) for x in self.settings_fields()))
            for line in lines:
                self.pty.write((line + '\n').encode())

    def run(self):
        self.mode = 'run'


async def imu_loop(pty):
    """50 lines a second from a slowly turning attitude: yaw 4°/s, roll ±20°, pitch ±15°.
    Axes: x forward, y left, z up; the earth frame is x north, z up. The quaternion (q0 scalar)
    turns body vectors into the earth frame; accelerometer and magnetometer read the earth's
    vectors in body axes, and the gyro the body rates, so that Madgwick's filter follows it."""
    w, t0, next_tick = 2 * math.pi, loop.time(), loop.time()
    inc = math.radians(MAG_INCLINATION)
    center, half = (-100, -61.5, -125), (383, 491.5, 392)   # IMUMonitorForm's initial compass range
    while True:
        next_tick += 0.02
        await asyncio.sleep(max(0, next_tick - loop.time()))
        t = loop.time() - t0
        yaw, roll, pitch = (math.radians(4 * t), math.radians(20 * math.sin(w * t / 10)),
                            math.radians(15 * math.sin(w * t / 14)))
        dyaw, droll, dpitch = (math.radians(4), math.radians(20 * w / 10 * math.cos(w * t / 10)),
                               math.radians(15 * w / 14 * math.cos(w * t / 14)))
        rates = (droll - dyaw * math.sin(pitch),                # body rates from the Euler rates
                 dpitch * math.cos(roll) + dyaw * math.sin(roll) * math.cos(pitch),
                 -dpitch * math.sin(roll) + dyaw * math.cos(roll) * math.cos(pitch))
        gyro = [s16(math.degrees(r) / 0.07 + random.uniform(-1, 1)) for r in rates]
        acc = [s16(a * 8192 + random.uniform(-8, 8)) for a in to_body((0, 0, 1), yaw, pitch, roll)]
        mag = [s16(c + h * m + random.uniform(-2, 2)) for c, h, m in
               zip(center, half, to_body((math.cos(inc), 0, -math.sin(inc)), yaw, pitch, roll))]
        cy, sy, cp, sp, cr, sr = (math.cos(yaw / 2), math.sin(yaw / 2), math.cos(pitch / 2),
                                  math.sin(pitch / 2), math.cos(roll / 2), math.sin(roll / 2))
        q = (cr * cp * cy + sr * sp * sy, sr * cp * cy - cr * sp * sy,   # qz(yaw) qy(pitch) qx(roll)
             cr * sp * cy + sr * cp * sy, cr * cp * sy - sr * sp * cy)
        pty.write((','.join(str(v) for v in gyro + acc + mag) + ',' +
                   ','.join('%.6f' % v for v in q) + '\n').encode())


# ***** the socket *****

async def client(reader, writer):
    try:
        kind = await reader.readexactly(1)
        if kind == b'Q':
            writer.write(struct.pack('<BHH', 1, VID, PID) if ap.mode == 'hid' else b'\0')
        elif kind == b'H':
            await hid_handle(reader, writer)
        elif kind == b'D':
            await dfu_request(reader, writer)
        await writer.drain()
    except (asyncio.IncompleteReadError, ConnectionError):
        pass
    finally:
        writer.close()


async def hid_handle(reader, writer):
    number, access = struct.unpack('<II', await reader.readexactly(8))
    if ap.mode != 'hid' or number != 0:
        writer.write(b'\0')
        return
    writer.write(b'\1')
    queue = ReportQueue() if access & GENERIC_READ else None
    reads = asyncio.Semaphore(0)

    async def serve_reads():
        while True:
            await reads.acquire()
            rep = await queue.get()
            writer.write(b'R' + struct.pack('<H', len(rep)) + rep)

    server = spawn(serve_reads()) if queue else None
    ap.writers.add(writer)
    if queue:
        ap.queues.append(queue)
    try:
        while not writer.is_closing():
            c = await reader.readexactly(1)
            if c == b'a':
                writer.write(DEVICE_INFO)
            elif c == b'r' and queue:
                reads.release()
            elif c == b'w':
                n = struct.unpack('<H', await reader.readexactly(2))[0]
                ap.output(await reader.readexactly(n))
            else:
                break                 # a read on a handle without read access, or garbage
    finally:
        ap.writers.discard(writer)
        if queue:
            ap.queues.remove(queue)
            queue.closed = True
            queue.wake()
            server.cancel()


async def dfu_request(reader, writer):
    cpu = (await reader.readline()).decode(errors='replace').strip().lower()
    op = await reader.readexactly(1)
    board = {ap.cpu: ap, gs.cpu: gs}.get(cpu)
    segments = []
    if op == b'F':
        for _ in range(struct.unpack('<I', await reader.readexactly(4))[0]):
            addr, n = struct.unpack('<II', await reader.readexactly(8))
            segments.append((addr, await reader.readexactly(n)))
    if board is None or board.mode != 'dfu':
        writer.write(b'\0')
        return
    if op == b'E':
        board.firmware[:] = b'\xff' * board.flash_size
    elif op == b'F':
        if any(addr + len(data) > board.flash_size for addr, data in segments):
            writer.write(b'\2')
            return
        for addr, data in segments:
            board.firmware[addr:addr + len(data)] = data
    save(board.firmware_file, board.firmware)
    if op == b'F':
        board.run()
    writer.write(b'\1')


def sim_time():
    return PRERECORDED + loop.time() - T0


async def main():
    global loop, ap, gs, T0, WALL0
    loop = asyncio.get_running_loop()
    T0, WALL0 = loop.time(), time.time() - PRERECORDED
    os.makedirs(STATE_DIR, exist_ok=True)
    ap, gs = Autopilot(), Station()
    imu = Pty(IMU_LINK)
    if os.path.exists(SOCKET):
        os.unlink(SOCKET)
    server = await asyncio.start_unix_server(client, path=SOCKET)
    for coro in (ap.live_loop(), gs.lines_loop(), imu_loop(imu)):
        spawn(coro)
    stop = loop.create_future()
    for sig in (signal.SIGTERM, signal.SIGINT):
        loop.add_signal_handler(sig, lambda: stop.done() or stop.set_result(None))
    print('boards ready', flush=True)
    await stop
    server.close()
    if os.path.exists(SOCKET):
        os.unlink(SOCKET)
    gs.pty.unlink()
    imu.unlink()
    ap.save('log.bin')


if __name__ == '__main__':
    asyncio.run(main())
    sys.exit(0)
