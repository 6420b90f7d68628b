# Stand-in for the WooCommerce store: GET /wp-json/wc/v3/products answers products.json, filtered
# and paged as the store does; every other path serves a file from stubs/ (the thumbnails).
import json, os
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

os.chdir(os.path.dirname(os.path.abspath(__file__)))
with open('../appsettings.json') as f:
    SETTINGS = json.load(f)


class Store(SimpleHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        if url.path != '/wp-json/wc/v3/products':
            return super().do_GET()
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        if q.get('consumer_key') != SETTINGS['WooCommerceKey'] or q.get('consumer_secret') != SETTINGS['WooCommerceSecret']:
            return self.send_error(401)
        with open('products.json') as f:
            products = json.load(f)
        search = q.get('search', '').lower()
        products = [p for p in products if search in p['name'].lower()
                    and q.get('after', '') < p['date_created'] < q.get('before', '9')]
        per_page, page = int(q.get('per_page', 10)), int(q.get('page', 1))
        body = json.dumps(products[(page - 1) * per_page:page * per_page]).encode()
        self.send_response(200)
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(('127.0.0.1', 8081), Store).serve_forever()
