# Stand-in for the game's content and forced-upgrade file servers (HTTP proxy on loopback); not the real servers' code.
"""Serves files from a folder as the hosts the game names would: the game's WWW sends its http requests
here as to a proxy (the http_proxy variable), so a request for http://HOST/PATH?QUERY answers the file
ROOT/HOST/PATH (the query is ignored); a plain request for /PATH answers ROOT/PATH. A file that is not
there answers 404.

The default folder, content/ beside this file, holds the development build's files:
  content-stage.example/configs_v2/3.0.3/stage_android/server_content.xml   the package index
      <server_content><package name="modwarsniper_store.xml" md5="..."/></server_content>
      each package is the file of that name beside the index (plain XML); md5 (optional) of its bytes
  staging.example/forced_upgrade/stage_test/fu_data_android.xml   the forced-upgrade list
      <forced_upgrade><obsolete_version version="..." upgrade_url="..." must_quit="true"/></forced_upgrade>

Usage: python3 content_server.py [--port 8082] [--root FOLDER] [--verbose]
Binds 127.0.0.1 only; prints "listening on 127.0.0.1:PORT" (port 0 picks a free one).
"""
import argparse
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit

root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "content")
verbose = False


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        parts = [p for p in (url.netloc + "/" + unquote(url.path)).split("/") if p]
        path = os.path.join(root, *parts)
        if ".." in parts or not os.path.isfile(path):
            self.send_error(404, "no file %s" % "/".join(parts))
            return
        with open(path, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/xml" if path.endswith(".xml") else "application/octet-stream")
        self.send_header("Content-Length", str(len(body)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        if verbose:
            BaseHTTPRequestHandler.log_message(self, fmt, *args)


def main():
    global root, verbose
    parser = argparse.ArgumentParser(description="content file server stand-in on 127.0.0.1")
    parser.add_argument("--port", type=int, default=8082)
    parser.add_argument("--root", default=root, help="folder served, one subfolder per host")
    parser.add_argument("--verbose", action="store_true", help="log each request on stderr")
    args = parser.parse_args()
    root, verbose = os.path.abspath(args.root), args.verbose
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
