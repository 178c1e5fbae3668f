"""Stands in for the program's own account and storage API (api.filehost.example, the account
service's GarsatraConstants.ApiDomain), keeping real state in memory: accounts signed in by mail and
password or by the state and code of the Google and Facebook sign-in, their folders, multipart
uploads whose parts it keeps (the upload_url it gives is served here too and answers an ETag),
files, previews, downloads and each account's plan. Every account has the free plan; only a test's
control call sets another. Errors come in one form, {"code": n, "message": "..."}, with HTTP status n.

Seeded account: demo@filehost.example, password demo-password.

Test controls (/_control/<name> on the server's own address, parameters in the query):
  account_add?mail=&password=&name=          adds an account with the two first folders
  oauth_consent?provider=google|facebook&state=&mail=
                                             plays the user's consent at the provider for a state
                                             the API generated; gives {"code": ...}; an unknown
                                             mail signs up a new account
  account_plan?mail=   body: JSON figures    sets the account's plan figures
  account?mail=                              the account's files and how many uploads are open
"""
import email.parser
import email.policy
import hashlib
import hmac
import json
import secrets
import threading
import time
from urllib.parse import parse_qs, urlsplit

from . import control, host

API = "api.filehost.example"
FREE_PLAN = {"isBanned": False, "isLimitsEnabled": True, "temporaryDisabled": False, "storageFtp": False,
             "storageS3": False, "storageGarsatra": True, "maxFileSize": 10 * 1024 * 1024,
             "allowedExtensions": "png jpg jpeg gif bmp", "monthlyUpload": 100,
             "maxStorageVolume": 1024 * 1024 * 1024}
PNG = b"\x89PNG\r\n\x1a\n"

_lock = threading.Lock()
_accounts = {}  # mail -> account
_tokens = {}    # access token -> mail
_states = {}    # OAuth state -> {"provider", "code", "mail"}
_uploads = {}   # upload key -> open multipart upload
_files = {}     # file id -> file


class ApiError(Exception):
    def __init__(self, code, message):
        super().__init__(message)
        self.code = code
        self.message = message


def _json(status, value, headers=()):
    return status, [("Content-Type", "application/json")] + list(headers), json.dumps(value).encode()


def _answering(handler):
    """Runs the handler under the state's lock; an ApiError or a malformed value becomes the error form."""
    def run(request):
        try:
            with _lock:
                return handler(request)
        except ApiError as e:
            return _json(e.code, {"code": e.code, "message": e.message})
        except (ValueError, KeyError, TypeError, AttributeError) as e:
            return _json(400, {"code": 400, "message": "bad request: %r" % e})
    return run


def _query(request):
    return {k: v[0] for k, v in parse_qs(urlsplit(request.path).query).items()}


def _add_account(mail, password, name):
    if not mail or mail in _accounts:
        raise ApiError(409, "an account with this mail exists")
    now = time.strftime("%Y-%m-%d %H:%M:%S")
    folders = [{"id": secrets.token_hex(6), "title": title, "access_policy": "private", "time": now}
               for title in (None, "Screenshots")]
    _accounts[mail] = {"id": secrets.token_hex(6), "mail": mail, "password": password, "name": name,
                       "folders": folders, "plan": dict(FREE_PLAN)}
    return _accounts[mail]


_add_account("demo@filehost.example", "demo-password", "Demo User")


def _signed_in(body):
    mail = _tokens.get(body.get("access_token") or "")
    if mail is None:
        raise ApiError(401, "not signed in")
    return _accounts[mail]


def _sign_in(account, body):
    if not (body.get("device_info") or {}).get("device_id"):
        raise ApiError(400, "device_info.device_id missing")
    token = secrets.token_urlsafe(24)
    _tokens[token] = account["mail"]
    return {"access_token": token, "user": {
        "id": account["id"], "name": account["name"], "mail": account["mail"], "photo_url": None,
        "default_folder_id": account["folders"][0]["id"], "role": "user", "features": [], "packages": []}}


def _login(body):
    account = _accounts.get(body["mail"])
    if account is None or account["password"] is None or \
            not hmac.compare_digest(account["password"].encode(), str(body["pass"]).encode()):
        raise ApiError(401, "wrong mail or password")
    return _sign_in(account, body)


def _generate_state(provider):
    state = secrets.token_urlsafe(16)
    _states[state] = {"provider": provider, "code": None, "mail": None}
    return {"state": state}


def _oauth_login(provider, body):
    entry = _states.get(body.get("state") or "")
    if entry is None or entry["provider"] != provider or entry["code"] is None or \
            not hmac.compare_digest(entry["code"], str(body.get("code"))):
        raise ApiError(401, "unknown state or code")
    del _states[body["state"]]  # a state and its code sign in once
    return _sign_in(_accounts[entry["mail"]], body)


def _folder_list(body):
    account = _signed_in(body)
    return {"folders": [dict(folder, items_count=sum(f["folder_id"] == folder["id"] for f in _files.values()))
                        for folder in account["folders"]]}


def _next_part(key, upload):
    upload["number"] += 1
    upload["secret"] = secrets.token_hex(12)
    return {"upload_url": "https://%s/storage/%s/%d" % (API, key, upload["number"]), "upload_key": key,
            "headers": [{"name": "X-Part-Signature", "value": upload["secret"]}]}


def _create(body):
    account = _signed_in(body)
    folder_id = body.get("folder_id") or account["folders"][0]["id"]
    if folder_id not in (f["id"] for f in account["folders"]):
        raise ApiError(404, "no such folder")
    size = int(body["size"])
    if size < 0 or not body.get("title"):
        raise ApiError(400, "title and size wanted")
    key = secrets.token_hex(12)
    _uploads[key] = {"mail": account["mail"], "title": body["title"], "mime": body.get("mime_type"),
                     "size": size, "folder_id": folder_id, "parts": [], "pending": None, "number": 0}
    return _next_part(key, _uploads[key])


def _upload(body):
    account = _signed_in(body)
    upload = _uploads.get(body.get("upload_key") or "")
    if upload is None or upload["mail"] != account["mail"]:
        raise ApiError(404, "no such upload")
    return body["upload_key"], upload


def _put_part(request, path):
    _, _, key, number = path.split("/")
    upload = _uploads.get(key)
    if upload is None or number != str(upload["number"]):
        raise ApiError(404, "no such part")
    if not hmac.compare_digest(request.headers.get("X-Part-Signature", ""), upload["secret"]):
        raise ApiError(403, "the part's signature header is wrong")
    upload["pending"] = request.body
    return 200, [("ETag", '"%s"' % hashlib.md5(request.body).hexdigest()), ("Content-Length", "0")], b""


def _confirm_part(body):
    key, upload = _upload(body)
    if upload["pending"] is None or body.get("etag") != '"%s"' % hashlib.md5(upload["pending"]).hexdigest():
        raise ApiError(400, "the etag names no part sent")
    upload["parts"].append(upload["pending"])
    upload["pending"] = None
    if sum(map(len, upload["parts"])) > upload["size"]:
        raise ApiError(400, "the parts hold more than the size given")
    return _next_part(key, upload)


def _confirm(body):
    key, upload = _upload(body)
    data = b"".join(upload["parts"])
    if len(data) != upload["size"]:
        raise ApiError(400, "the parts hold %d of %d bytes" % (len(data), upload["size"]))
    del _uploads[key]
    file_id = secrets.token_hex(8)
    _files[file_id] = {"mail": upload["mail"], "title": upload["title"], "mime": upload["mime"],
                       "folder_id": upload["folder_id"], "data": data, "preview": None, "time": time.time()}
    return {"file_id": file_id}


def _cancel(body):
    key, _ = _upload(body)
    del _uploads[key]
    return {"result": "canceled"}


def _plan(body):
    account = _signed_in(body)
    month = time.strftime("%Y-%m")
    own = [f for f in _files.values() if f["mail"] == account["mail"]]
    return {"plan": dict(account["plan"], currentStorageVolume=sum(len(f["data"]) for f in own),
                         uploadsThisPeriod=sum(time.strftime("%Y-%m", time.localtime(f["time"])) == month for f in own))}


def _add_preview(request):
    form = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
        b"Content-Type: " + request.headers["Content-Type"].encode() + b"\r\n\r\n" + request.body)
    fields = {part.get_param("name", header="content-disposition"): part.get_payload(decode=True)
              for part in form.iter_parts()}
    account = _signed_in({"access_token": fields.get("access_token", b"").decode()})
    file = _files.get(fields.get("file_id", b"").decode())
    if file is None or file["mail"] != account["mail"]:
        raise ApiError(404, "no such file")
    preview, size = fields.get("preview") or b"", (int(fields["width"]), int(fields["height"]))
    if not preview.startswith(PNG) or (int.from_bytes(preview[16:20], "big"), int.from_bytes(preview[20:24], "big")) != size:
        raise ApiError(400, "the preview is no PNG of the size given")
    file["preview"] = preview
    return {"result": "ok"}


def _download(request):
    query = _query(request)
    if query.get("access_token"):
        _signed_in(query)
    file = _files.get(query.get("id") or "")
    if file is None:
        raise ApiError(404, "no such file")
    return 200, [("Content-Type", file["mime"] or "application/octet-stream")], file["data"]


ROUTES = {
    "/login": _login,
    "/google_login/generate_state": lambda body: _generate_state("google"),
    "/facebook_login/generate_state": lambda body: _generate_state("facebook"),
    "/google_login": lambda body: _oauth_login("google", body),
    "/facebook_login": lambda body: _oauth_login("facebook", body),
    "/folder/list": _folder_list,
    "/file/multipart_upload/create": _create,
    "/file/multipart_upload/confirm_part": _confirm_part,
    "/file/multipart_upload/confirm": _confirm,
    "/file/multipart_upload/cancel": _cancel,
    "/user/plan": _plan,
}


@host(API)
@_answering
def api(request):
    path = urlsplit(request.path).path
    if request.method == "PUT" and path.startswith("/storage/"):
        return _put_part(request, path)
    if request.method == "GET" and path == "/file/download":
        return _download(request)
    if request.method == "POST" and path == "/file/add_preview":
        return _json(200, _add_preview(request))
    route = ROUTES.get(path.rstrip("/"))
    if route is None or request.method != "POST":
        raise ApiError(404, "no such method")
    return _json(200, route(json.loads(request.body or b"{}")))


@control("account_add")
@_answering
def account_add(request):
    query = _query(request)
    account = _add_account(query["mail"], query.get("password"), query.get("name") or query["mail"].split("@")[0])
    return _json(200, {"mail": account["mail"]})


@control("oauth_consent")
@_answering
def oauth_consent(request):
    query = _query(request)
    entry = _states.get(query["state"])
    if entry is None or entry["provider"] != query["provider"]:
        raise ApiError(404, "the API generated no such state for this provider")
    if query["mail"] not in _accounts:
        _add_account(query["mail"], None, query["mail"].split("@")[0])
    entry.update(code=secrets.token_urlsafe(16), mail=query["mail"])
    return _json(200, {"code": entry["code"]})


@control("account_plan")
@_answering
def account_plan(request):
    figures = json.loads(request.body)
    if set(figures) - set(FREE_PLAN):
        raise ApiError(400, "unknown plan figures: %s" % sorted(set(figures) - set(FREE_PLAN)))
    _accounts[_query(request)["mail"]]["plan"].update(figures)
    return _json(200, _accounts[_query(request)["mail"]]["plan"])


@control("account")
@_answering
def account(request):
    mail = _query(request)["mail"]
    return _json(200, {
        "files": [{"id": i, "title": f["title"], "folder_id": f["folder_id"], "size": len(f["data"]),
                   "md5": hashlib.md5(f["data"]).hexdigest(), "preview": f["preview"] is not None}
                  for i, f in _files.items() if f["mail"] == mail],
        "uploads": sum(u["mail"] == mail for u in _uploads.values())})
