# Stand-in for a network time server: a small SNTP (RFC 4330) responder on loopback; not any server's code.
"""Answers each SNTP client request (mode 3) with this machine's clock: a 48-byte server reply (mode 4,
stratum 1, reference "LOCL") with the client's transmit time as originate time, the time the request
arrived as receive time and the time of the answer as transmit time. Other packets get no answer.

Usage: python3 sntp_server.py [--port 123]
Binds 127.0.0.1 only; prints "listening on 127.0.0.1:PORT" (port 0 picks a free one). The game's
client asks 127.0.0.1 on port 123, or on the port in the SNTP_PORT environment variable (a port
above 1023 needs no privileges).
"""
import argparse
import socket
import struct
import sys
import time

NTP_DELTA = 2208988800  # seconds from 1900-01-01 to 1970-01-01


def timestamp(unix_seconds):
    """64-bit NTP timestamp: seconds since 1900 (mod 2^32, as RFC 4330 wraps in 2036) and fraction."""
    seconds = unix_seconds + NTP_DELTA
    whole = int(seconds)
    return struct.pack("!II", whole & 0xFFFFFFFF, int((seconds - whole) * 2 ** 32) & 0xFFFFFFFF)


def reply(request, received):
    """The server reply to a client request, or None if the packet is not one."""
    if len(request) < 48 or request[0] & 0x07 != 3:
        return None
    version = request[0] >> 3 & 0x07
    header = struct.pack("!BBbb", version << 3 | 4, 1, request[2], -20)  # LI 0, mode 4; stratum 1; poll; ~1us
    header += struct.pack("!II", 0, 0) + b"LOCL"  # root delay, root dispersion, reference id
    return header + timestamp(received) + request[40:48] + timestamp(received) + timestamp(time.time())


def main():
    parser = argparse.ArgumentParser(description="SNTP responder on 127.0.0.1")
    parser.add_argument("--port", type=int, default=123)
    args = parser.parse_args()
    sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    sock.bind(("127.0.0.1", args.port))
    print("listening on 127.0.0.1:%d" % sock.getsockname()[1], flush=True)
    while True:
        request, sender = sock.recvfrom(512)
        answer = reply(request, time.time())
        if answer is not None:
            sock.sendto(answer, sender)


if __name__ == "__main__":
    try:
        main()
    except KeyboardInterrupt:
        sys.exit(0)
