"""The registry of hosts the stub server stands in for. Each module of this package stands in for
one service: on import it registers a handler for its host names with @host("name", "*.suffix")
and may register test control endpoints with @control("name"), served on the server's own address
as /_control/<name>. The server imports every module here on start, so a new service is a new file.

A handler takes a Request and returns (status, [(header, value), ...], body); the body is bytes
or an iterable of bytes, streamed as it comes (chunked unless the headers give Content-Length)."""
import fnmatch
import importlib
import pkgutil

_hosts = []
_controls = {}


class Request:
    def __init__(self, method, scheme, host, path, headers, body):
        self.method = method
        self.scheme = scheme
        self.host = host
        self.path = path  # the path and query as sent, e.g. "/bucket/key?acl"
        self.headers = headers  # case-insensitive mapping of the request headers
        self.body = body  # bytes, with any chunked transfer encoding taken off


def host(*patterns):
    def register(handler):
        _hosts.extend((pattern.lower(), handler) for pattern in patterns)
        return handler
    return register


def control(name):
    def register(handler):
        _controls[name] = handler
        return handler
    return register


def handler_for(name):
    name = (name or "").lower()
    return next((h for pattern, h in _hosts if fnmatch.fnmatchcase(name, pattern)), None)


def control_for(name):
    return _controls.get(name)


def load():
    for module in pkgutil.iter_modules(__path__):
        importlib.import_module(__name__ + "." + module.name)
