# Stand-in for the game's GarvaNix network service (JSON over HTTP on loopback); not the real service's code.
"""Keeps users, per-avatar attribute collections and notifications, and answers the messages the
client in src/Zenmetor/AsyncNetworking/GarvaNix posts (JSON of MessageSerialization.Message).
Each reply is a ResponseMessage: version, sequence and conversation echoed, a timestamp and a content;
a refused request answers HTTP 400 with content.error (the client makes it "GARVANIX_" + error).

  /rest/v2/user/v2/create      credential handle/externalId -> userId, avatarId (USER_ALREADY_EXISTS)
  /rest/v2/user/v2/login       same credential -> userId, avatarId (USER_DOESNT_EXISTS, WRONG_PASSWORD)
  /rest/v2/user/v2/info        proxies' credential handles -> credentials[].user {id, handle, avatars}
  /rest/v2/attribute/v1/get    profiles x collections of the proxy's avatar (else the caller's);
                               a collection never written is left out; pruned leaves out the attributes
  /rest/v2/attribute/v1/set    merges attributes by name into collection.avatarId's collection; the
                               mutation sent must be the stored one (MUTATION_MISMATCH), a new one is issued
  /rest/v2/notification/v2/post  stores a notification per recipient user
  /rest/v2/notification/v2/poll  the recipient's notifications not yet acknowledged
  /rest/v2/notification/v2/ack   acknowledges (removes) the recipient's notifications by id

A FRIENDSHIP_INVITATION notification also files the invitee in the sender's SHARED
RequestedFriendsCollection (values: userId, avatarId, text); when the invitee had already invited the
sender, the two become friends instead: each is filed in the other's ApprovedFriendsCollection (values:
userId, avatarId) and the pending invitation is removed.

Usage: python3 garvanix_server.py [--port 8081] [--data FILE] [--verbose]
Binds 127.0.0.1 only; prints "listening on 127.0.0.1:PORT" (port 0 picks a free one). With --data the
state is loaded from FILE when it exists and written back after every change.
"""
import argparse
import json
import os
import threading
import time
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

SHARED = "SHARED"
REQUESTED = "RequestedFriendsCollection"
APPROVED = "ApprovedFriendsCollection"

state = {"next_user": 1, "next_avatar": 1001, "next_attribute": 1, "next_notification": 1,
         "users": {}, "collections": {}, "notifications": []}
lock = threading.Lock()
data_file = None
verbose = False


class Refused(Exception):
    def __init__(self, error, details):
        Exception.__init__(self, error)
        self.error = error
        self.details = details


def now_ms():
    return int(time.time() * 1000)


def save():
    if data_file:
        with open(data_file + ".tmp", "w") as f:
            json.dump(state, f)
        os.replace(data_file + ".tmp", data_file)


# ---- users

def user_by_nick(nick):
    user = state["users"].get(nick)
    if user is None:
        raise Refused("USER_DOESNT_EXISTS", "no user with nick %r" % nick)
    return user


def user_by_id(user_id):
    for user in state["users"].values():
        if user["id"] == user_id:
            return user
    raise Refused("USER_DOESNT_EXISTS", "no user with id %r" % user_id)


def user_by_avatar(avatar_id):
    for user in state["users"].values():
        if user["avatar"] == avatar_id:
            return user
    raise Refused("AVATAR_DOESNT_EXISTS", "no avatar with id %r" % avatar_id)


def credential(auth):
    cred = auth.get("credential") or {}
    if not cred.get("handle"):
        raise Refused("MISSING_CREDENTIAL", "the authorization has no credential handle")
    return cred


def create_user(msg, auth):
    cred = credential(auth)
    nick = cred["handle"]
    if nick in state["users"]:
        raise Refused("USER_ALREADY_EXISTS", "nick %r is taken" % nick)
    user = {"nick": nick, "id": state["next_user"], "avatar": state["next_avatar"],
            "password": cred.get("externalId"), "authority": cred.get("authority")}
    state["next_user"] += 1
    state["next_avatar"] += 1
    state["users"][nick] = user
    save()
    return {"userId": user["id"], "avatarId": user["avatar"]}


def login_user(msg, auth):
    cred = credential(auth)
    user = user_by_nick(cred["handle"])
    if user["password"] != cred.get("externalId"):
        raise Refused("WRONG_PASSWORD", "wrong password for %r" % user["nick"])
    return {"userId": user["id"], "avatarId": user["avatar"]}


def user_info(msg, auth):
    found = []
    for proxy in auth.get("proxies") or []:
        user = user_by_nick(credential(proxy or {})["handle"])
        found.append({"authority": user["authority"], "handle": user["nick"],
                      "user": {"id": user["id"], "handle": user["nick"], "avatars": [{"id": user["avatar"]}]}})
    if not found:
        raise Refused("USER_DOESNT_EXISTS", "no nick asked for")
    return {"credentials": found}


# ---- attribute collections, keyed "avatarId/profile/name"

def caller_avatar(auth):
    return user_by_avatar((auth.get("avatar") or {}).get("id"))["avatar"]


def proxy_avatar(auth, own):
    proxies = auth.get("proxies") or []
    if proxies and (proxies[0] or {}).get("avatar"):
        return user_by_avatar(proxies[0]["avatar"].get("id"))["avatar"]
    return own


def collection_key(avatar, profile, name):
    return "%s/%s/%s" % (avatar, profile, name)


def collection_out(col, pruned):
    out = {"name": col["name"], "avatarId": col["avatarId"], "mutation": col["mutation"], "revision": col["revision"]}
    if not pruned:
        out["attributes"] = [attribute_out(a) for a in col["attributes"]]
    return out


def attribute_out(attr):
    out = {"id": attr["id"]}
    for field in ("name", "type"):
        if attr.get(field) is not None:
            out[field] = attr[field]
    if attr.get("values") is not None:
        out["values"] = [{k: v for k, v in value.items() if v is not None} if isinstance(value, dict) else value
                         for value in attr["values"]]
    return out


def put_attribute(col, name, attr_type, values):
    """Replaces the attribute of that name (keeping its id) or adds it with a new id."""
    for attr in col["attributes"]:
        if attr.get("name") == name:
            attr["type"] = attr_type
            attr["values"] = values
            return
    col["attributes"].append({"id": state["next_attribute"], "name": name, "type": attr_type, "values": values})
    state["next_attribute"] += 1


def get_attributes(msg, auth):
    content = msg.get("content") or {}
    avatar = proxy_avatar(auth, caller_avatar(auth))
    found = []
    for profile in content.get("profiles") or []:
        for name in content.get("collections") or []:
            col = state["collections"].get(collection_key(avatar, profile, name))
            if col is not None:
                found.append(collection_out(col, content.get("pruned")))
    return {"profile": SHARED, "collections": found}


def set_attributes(msg, auth):
    content = msg.get("content") or {}
    own = caller_avatar(auth)
    profile = content.get("profile") or SHARED
    planned = []
    for given in content.get("collections") or []:
        avatar = user_by_avatar(given.get("avatarId") or proxy_avatar(auth, own))["avatar"]
        key = collection_key(avatar, profile, given.get("name"))
        col = state["collections"].get(key)
        if col is not None and given.get("mutation") != col["mutation"]:
            raise Refused("MUTATION_MISMATCH", "collection %r is at mutation %s, not %s"
                          % (given.get("name"), col["mutation"], given.get("mutation")))
        planned.append((key, avatar, given))
    written = []
    for key, avatar, given in planned:
        col = state["collections"].setdefault(key, {"name": given.get("name"), "avatarId": avatar, "profile": profile,
                                                    "attributes": []})
        for attr in given.get("attributes") or []:
            put_attribute(col, attr.get("name"), attr.get("type"), attr.get("values"))
        col["revision"] = given.get("revision")
        col["mutation"] = str(uuid.uuid4())
        written.append(collection_out(col, True))
    save()
    return {"success": True, "profile": profile, "collections": written}


def friend_collection(user, name):
    key = collection_key(user["avatar"], SHARED, name)
    col = state["collections"].setdefault(key, {"name": name, "avatarId": user["avatar"], "profile": SHARED,
                                                "attributes": [], "revision": "1.0.0"})
    col["mutation"] = str(uuid.uuid4())
    return col


def has_attribute(user, name, attr_name):
    col = state["collections"].get(collection_key(user["avatar"], SHARED, name))
    return col is not None and any(a.get("name") == attr_name for a in col["attributes"])


def invite(sender, invitee, text):
    if has_attribute(sender, APPROVED, invitee["nick"]):
        return
    if has_attribute(invitee, REQUESTED, sender["nick"]):
        pending = friend_collection(invitee, REQUESTED)
        pending["attributes"] = [a for a in pending["attributes"] if a.get("name") != sender["nick"]]
        for one, other in ((sender, invitee), (invitee, sender)):
            put_attribute(friend_collection(one, APPROVED), other["nick"], "STRING",
                          [{"ordinal": 0, "property": str(other["id"])}, {"ordinal": 1, "property": str(other["avatar"])}])
    else:
        put_attribute(friend_collection(sender, REQUESTED), invitee["nick"], "STRING",
                      [{"ordinal": 0, "property": str(invitee["id"])}, {"ordinal": 1, "property": str(invitee["avatar"])},
                       {"ordinal": 2, "property": text}])


# ---- notifications

def live(note, at):
    return not note["ttl"] or at < note["time"] + note["ttl"] * 1000


def post_notifications(msg, auth):
    content = msg.get("content") or {}
    planned = []
    for note in content.get("notifications") or []:
        if note.get("recipientType") != "USER":
            raise Refused("UNSUPPORTED_RECIPIENT_TYPE", "recipientType %r" % note.get("recipientType"))
        sender = user_by_id(note.get("senderId"))
        planned.append((note, sender, [user_by_id(r) for r in note.get("recipientIds") or []]))
    for note, sender, recipients in planned:
        for recipient in recipients:
            state["notifications"].append({"id": state["next_notification"], "recipient": recipient["id"],
                                           "sender": sender["id"], "origin": note.get("origin"),
                                           "body": note.get("body"), "classification": note.get("classification"),
                                           "time": now_ms(), "ttl": note.get("ttlSeconds") or 0})
            state["next_notification"] += 1
            if note.get("classification") == "FRIENDSHIP_INVITATION":
                try:
                    text = json.loads(note.get("body") or "null")["text"]
                except (ValueError, TypeError, KeyError):
                    text = note.get("body")
                invite(sender, recipient, text if text is not None else "")
    save()
    return {"success": True}


def poll_notifications(msg, auth):
    content = msg.get("content") or {}
    recipient = user_by_id(content.get("recipientId"))["id"]
    at = now_ms()
    return {"notifications": [{"notificationId": n["id"], "origin": n["origin"], "body": n["body"]}
                              for n in state["notifications"] if n["recipient"] == recipient and live(n, at)]}


def ack_notifications(msg, auth):
    content = msg.get("content") or {}
    recipient = user_by_id(content.get("recipientId"))["id"]
    ids = set(content.get("notificationIds") or [])
    at = now_ms()
    state["notifications"] = [n for n in state["notifications"]
                              if live(n, at) and not (n["recipient"] == recipient and n["id"] in ids)]
    save()
    return {"success": True}


SERVICES = {
    "/rest/v2/user/v2/create": create_user,
    "/rest/v2/user/v2/login": login_user,
    "/rest/v2/user/v2/info": user_info,
    "/rest/v2/attribute/v1/get": get_attributes,
    "/rest/v2/attribute/v1/set": set_attributes,
    "/rest/v2/notification/v2/post": post_notifications,
    "/rest/v2/notification/v2/poll": poll_notifications,
    "/rest/v2/notification/v2/ack": ack_notifications,
}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        msg = {}
        code = 200
        try:
            service = SERVICES.get(self.path.split("?")[0])
            if service is None:
                raise Refused("UNKNOWN_SERVICE", "no service at %s" % self.path)
            try:
                msg = json.loads(self.rfile.read(int(self.headers.get("Content-Length") or 0)) or b"null")
            except ValueError as e:
                raise Refused("MALFORMED_MESSAGE", str(e))
            if not isinstance(msg, dict):
                raise Refused("MALFORMED_MESSAGE", "the message is not a JSON object")
            with lock:
                content = service(msg, (msg.get("header") or {}).get("authorization") or {})
        except Refused as r:
            code = 404 if r.error == "UNKNOWN_SERVICE" else 400
            content = {"error": r.error, "details": r.details}
        except (AttributeError, TypeError) as e:
            code = 400
            content = {"error": "MALFORMED_MESSAGE", "details": "%s: %s" % (type(e).__name__, e)}
        reply = {"timestamp": {"milliseconds": {"time": now_ms()}}, "content": content}
        for field in ("version", "sequence", "conversation"):
            if msg.get(field) is not None:
                reply[field] = msg[field]
        body = json.dumps(reply).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        if verbose:
            BaseHTTPRequestHandler.log_message(self, fmt, *args)


def main():
    global data_file, verbose
    parser = argparse.ArgumentParser(description="GarvaNix service stand-in on 127.0.0.1")
    parser.add_argument("--port", type=int, default=8081)
    parser.add_argument("--data", help="JSON file that keeps the state between runs")
    parser.add_argument("--verbose", action="store_true", help="log each request on stderr")
    args = parser.parse_args()
    data_file, verbose = args.data, args.verbose
    if data_file and os.path.exists(data_file):
        with open(data_file) as f:
            state.update(json.load(f))
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
