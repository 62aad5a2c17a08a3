import pathlib
import socket
import subprocess
import time

import pytest

EXE = pathlib.Path(__file__).parents[1] / "src/pioneer_softcontrols/bin/Debug/net48/pioneer_softcontrols.exe"


@pytest.fixture(scope="module")
def ask():
    replies = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    replies.bind(("127.0.0.1", 5112))
    replies.settimeout(0.5)
    sender = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    program = subprocess.Popen(["mono", str(EXE)])

    def ask(text, reply=True):
        sender.sendto(text.encode(), ("127.0.0.1", 5111))
        return replies.recv(65536).decode() if reply else None

    deadline = time.time() + 60
    while True:
        try:
            ask("getdist")
            break
        except socket.timeout:
            assert program.poll() is None and time.time() < deadline, "the program does not answer"
    time.sleep(1)
    replies.setblocking(False)
    while True:  # drop the replies to getdists sent while it started
        try:
            replies.recv(65536)
        except BlockingIOError:
            break
    replies.settimeout(5)
    yield ask
    program.kill()
    program.wait()


def test_set_distances_then_getdist(ask):
    ask("setmaindist:12.345", reply=False)
    assert ask("getdist") == "getdist:12.35:0.00"
    ask("setsatdist:3", reply=False)
    assert ask("getdist") == "getdist:12.35:3.00"


def test_unknown_command(ask):
    assert ask("zoom:2") == "nosuchcommand:zoom:2."


def test_bad_number_replies_error_and_serving_goes_on(ask):
    assert ask("setmaindist:abc").startswith("error:System.FormatException")
    assert ask("getdist").startswith("getdist:")
