"""Stands in for the product's update server, at updates.stub.test (the UpdateURL setting points the
program at it, e.g. https://updates.stub.test/versions.xml). It serves the files a test published
(the version list, the installers and library archives it names) at their paths, and answers the
quota question, a form POST of version, current and device to "quote" beside the list, with "true"
while that version has quota left (each true uses one) and "false" otherwise. Other paths get 404.

Control endpoints: POST /_control/updates-file?path=/p publishes the body at /p, and
POST /_control/updates-quota?version=v&count=n sets how many clients may take version v now."""
import threading
from urllib.parse import parse_qs, urlsplit

from . import control, host

_lock = threading.Lock()
_files = {}
_quota = {}


def _query(request):
    return {k: v[0] for k, v in parse_qs(urlsplit(request.path).query, keep_blank_values=True).items()}


def _text(status, text):
    return status, [("Content-Type", "text/plain; charset=utf-8")], text.encode()


@host("updates.stub.test")
def serve(request):
    path = urlsplit(request.path).path
    if request.method == "POST" and path.rsplit("/", 1)[-1] == "quote":
        form = {k: v[0] for k, v in parse_qs(request.body.decode(), keep_blank_values=True).items()}
        if not form.get("version") or "device" not in form:
            return _text(400, "version and device are required\n")
        with _lock:
            allowed = _quota.get(form["version"], 0) > 0
            if allowed:
                _quota[form["version"]] -= 1
        return _text(200, "true" if allowed else "false")
    if request.method in ("GET", "HEAD"):
        with _lock:
            data = _files.get(path)
        if data is not None:
            kind = "text/xml; charset=utf-8" if path.endswith(".xml") else "application/octet-stream"
            return 200, [("Content-Type", kind)], data
    return _text(404, "not found\n")


@control("updates-file")
def publish(request):
    path = _query(request).get("path", "")
    if request.method != "POST" or not path.startswith("/"):
        return _text(400, "POST the file with ?path=/its/path\n")
    with _lock:
        _files[path] = request.body
    return _text(200, "published %s, %d bytes\n" % (path, len(request.body)))


@control("updates-quota")
def set_quota(request):
    query = _query(request)
    if request.method != "POST" or not query.get("version") or not query.get("count", "").isdigit():
        return _text(400, "POST with ?version=v&count=n\n")
    with _lock:
        _quota[query["version"]] = int(query["count"])
    return _text(200, "quota of %s: %s\n" % (query["version"], query["count"]))
