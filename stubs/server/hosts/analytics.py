"""Stands in for the analytics endpoint ssl.google-analytics.com: records each hit sent to /collect
(its form fields, from the query and the form body) and answers 200, or the status a test set.
Other paths get 404.

Control endpoints: GET /_control/analytics-hits?cid=c gives the hits of client c, one a line, each
as its fields form-encoded; POST /_control/analytics-fail?status=500 makes /collect answer that
status (status=0 answers 200 again)."""
import threading
from urllib.parse import parse_qsl, urlencode, urlsplit

from . import control, host

_lock = threading.Lock()
_hits = []
_failure = [0]


def _text(status, text):
    return status, [("Content-Type", "text/plain; charset=utf-8")], text.encode()


@host("ssl.google-analytics.com")
def collect(request):
    url = urlsplit(request.path)
    if url.path != "/collect" or request.method not in ("GET", "POST"):
        return _text(404, "not found\n")
    fields = parse_qsl(url.query, keep_blank_values=True) + parse_qsl(request.body.decode(), keep_blank_values=True)
    with _lock:
        if _failure[0]:
            return _text(_failure[0], "failing as the test asked\n")
        _hits.append(fields)
    return 200, [("Content-Type", "image/gif")], b""


@control("analytics-hits")
def hits(request):
    cid = dict(parse_qsl(urlsplit(request.path).query)).get("cid")
    with _lock:
        found = [urlencode(h) for h in _hits if cid is None or ("cid", cid) in h]
    return _text(200, "".join(line + "\n" for line in found))


@control("analytics-fail")
def fail(request):
    status = dict(parse_qsl(urlsplit(request.path).query)).get("status", "")
    if request.method != "POST" or not status.isdigit():
        return _text(400, "POST with ?status=n\n")
    with _lock:
        _failure[0] = int(status)
    return _text(200, "collect answers %s\n" % (status if int(status) else 200))
