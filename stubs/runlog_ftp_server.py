#!/usr/bin/python3
# Stand-in for the game's run-log FTP server: Debian's pyftpdlib on 127.0.0.1, serving FOLDER on PORT
# to the user that DataManager logs in as. The one change: SIZE also answers in ASCII mode, in which
# the game asks it, so that an existing log is found. Usage: runlog_ftp_server.py FOLDER PORT
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        kept, self._current_type = self._current_type, "i"
        try:
            return FTPHandler.ftp_SIZE(self, path)
        finally:
            self._current_type = kept


Handler.authorizer = DummyAuthorizer()
Handler.authorizer.add_user("<FTP_USERNAME>", "<FTP_PASSWORD>", sys.argv[1], perm="elradfmw")
FTPServer(("127.0.0.1", int(sys.argv[2])), Handler).serve_forever()
