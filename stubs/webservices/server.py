#!/usr/bin/env python3
# Stand-in for the web services the plugins call, which no longer answer: stock quotes (CSV),
# weather (AccuWeather, ConFlippers and iGoogle XML), IP geolocation (XML) and, from files/, the
# RSS feed. Answers are computed from data.json beside this file. Usage: server.py [port]
# (default 8080); it listens on 127.0.0.1 only.
import json
import os
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import quoteattr, escape

HERE = os.path.dirname(os.path.abspath(__file__))
GOOGLE_ICONS = {"01": "sunny", "02": "mostly_sunny", "04": "partly_cloudy", "06": "mostly_cloudy",
                "07": "cloudy", "11": "mist", "12": "rain", "14": "chance_of_rain", "15": "thunderstorm",
                "18": "storm", "22": "snow", "29": "sleet", "32": "fog"}


def data():
    with open(os.path.join(HERE, "data.json")) as f:
        return json.load(f)


def f(c):
    return str(round(c * 9 / 5 + 32))


def place(code):
    for p in data()["places"]:
        if code in p["codes"]:
            return p
    return None


def quotes(symbols):
    lines = []
    stocks = data()["stocks"]
    for s in symbols:
        q = stocks.get(s)
        if q is None:
            lines.append('"%s",0.00,"N/A","N/A",N/A,N/A,N/A,N/A,N/A,N/A,N/A,"N/A","N/A",N/A,N/A,"%s"' % (s, s))
            continue
        change = q["price"] - q["previous"]
        lines.append('"%s",%.2f,"%s","%s",%+.2f,%.2f,%.2f,%.2f,%d,N/A,%.2f,"%+.2f%%","N/A",N/A,N/A,"%s"' % (
            s, q["price"], q["date"], q["time"], change, q["open"], q["high"], q["low"], q["volume"],
            q["previous"], change * 100 / q["previous"], q["name"]))
    return "\n".join(lines) + "\n"


def accuweather(code):
    p = place(code)
    if p is None:
        return "<?xml version=\"1.0\" encoding=\"latin1\"?><weather></weather>"
    days = "".join('<day><name>%s</name><date>%s</date><condition icon="%s">%s</condition><high c="%d" f="%s"/>'
                   '<low c="%d" f="%s"/><winddir direction="%s"/><uvi>%d</uvi></day>' % (
                       d["name"], d["date"], d["icon"], escape(d["condition"]), d["high"], f(d["high"]),
                       d["low"], f(d["low"]), d["wind"], d["uvi"]) for d in p["days"])
    return ('<?xml version="1.0" encoding="latin1"?><weather><location name=%s country=%s/><localTime>%s</localTime>'
            '<current><condition icon="%s">%s</condition><temp c="%d" f="%s"/></current><forecast>%s</forecast></weather>' % (
                quoteattr(p["city"].upper()), quoteattr(p["country"].upper()), p["time"], p["icon"],
                escape(p["condition"]), p["temp"], f(p["temp"]), days))


def google(query):
    where = query.split("&hl=")[0]
    p = place(where)
    if p is None:
        return '<xml_api_reply version="1"><weather><problem_cause data=""/></weather></xml_api_reply>'
    icon = lambda c: "/ig/images/weather/%s.gif" % GOOGLE_ICONS.get(c, "sunny")
    days = "".join('<forecast_conditions><day_of_week data="%s"/><low data="%d"/><high data="%d"/><icon data="%s"/>'
                   '<condition data=%s/></forecast_conditions>' % (
                       d["name"], d["low"], d["high"], icon(d["icon"]), quoteattr(d["condition"])) for d in p["days"])
    return ('<xml_api_reply version="1"><weather><forecast_information><city data=%s/><postal_code data=%s/>'
            '<unit_system data="SI"/></forecast_information><current_conditions><condition data=%s/>'
            '<temp_f data="%s"/><temp_c data="%d"/><humidity data="Humidity: %d%%"/><icon data="%s"/>'
            '<wind_condition data="Wind: %s"/></current_conditions>%s</weather></xml_api_reply>' % (
                quoteattr(p["city"] + ", " + p["country"]), quoteattr(where), quoteattr(p["condition"]), f(p["temp"]),
                p["temp"], p["humidity"], icon(p["icon"]), p["wind"], days))


def geolocation():
    here = data()["here"]
    return ("<Response><Ip>127.0.0.1</Ip><Status>OK</Status><CountryName>%s</CountryName><City>%s</City></Response>"
            % (escape(here["country"]), escape(here["city"])))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        query = urllib.parse.parse_qs(url.query)
        name = os.path.basename(url.path)
        if name == "quotes.csv":
            body, kind = quotes(query.get("s", [""])[0].split(",")), "text/plain"
        elif name in ("forecast-data_v3.asp", "weathertranslate.php"):
            body, kind = accuweather(query.get("locCode", [""])[0]), "text/xml"
        elif name == "xml_proxy.php":
            body, kind = google(query.get("weather", [""])[0]), "text/xml"
        elif name == "ip_query.php":
            body, kind = geolocation(), "text/xml"
        elif os.path.isfile(os.path.join(HERE, "files", name)):
            with open(os.path.join(HERE, "files", name), encoding="utf-8") as feed:
                body, kind = feed.read(), "text/xml"
        else:
            self.send_error(404)
            return
        raw = body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(raw)))
        self.end_headers()
        self.wfile.write(raw)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8080), Handler).serve_forever()
