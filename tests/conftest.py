import contextlib
import os
import signal
import socket
import subprocess
import time
import urllib.request

import pytest

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))


def free_port():
    with socket.socket() as s:
        s.bind(("127.0.0.1", 0))
        return s.getsockname()[1]


@contextlib.contextmanager
def started_site():
    """Starts the site through the README's start command; yields its process, base URL and ports."""
    env = dict(os.environ, PORT=str(free_port()), FCGI_PORT=str(free_port()))
    proc = subprocess.Popen([os.path.join(ROOT, "start")], env=env, start_new_session=True,
                            stdout=subprocess.PIPE, stderr=subprocess.STDOUT)
    base = "http://127.0.0.1:%s" % env["PORT"]
    deadline = time.time() + 300
    try:
        while True:
            try:
                urllib.request.urlopen(base + "/Form/Function/PurchasePosting.aspx", timeout=30)
                break
            except OSError:
                if proc.poll() is not None or time.time() > deadline:
                    raise RuntimeError("site did not start:\n" + proc.stdout.read().decode())
                time.sleep(1)
        yield proc, base, env
    finally:
        try:
            os.killpg(proc.pid, signal.SIGTERM)
        except ProcessLookupError:
            pass
        proc.wait(timeout=30)


@pytest.fixture(scope="session")
def site():
    with started_site() as (_, base, _):
        yield base
