# Stand-in for the maker's Configurator, which can't be had: writes the registry values that the
# page's PopulateCreds reads (Software\CyleBex\GALLENEX under LocalMachine) into Mono's registry
# folder, MONO_REGISTRY_PATH. The SMTP user name and password are encrypted as the CyleBex
# Utils.Decrypt stand-in decrypts them. Settings come from the environment that run.sh sets.
import base64, hashlib, json, os, subprocess
from xml.sax.saxutils import escape

env = os.environ
pskey = env["GALLENEX_PSKEY"]


def encrypt(text):
    key = hashlib.sha256(pskey.encode("utf-8")).hexdigest()
    iv = os.urandom(16)
    cipher = subprocess.run(["openssl", "enc", "-aes-256-cbc", "-K", key, "-iv", iv.hex()],
                            input=text.encode("utf-8"), capture_output=True, check=True).stdout
    return base64.b64encode(iv + cipher).decode("ascii")


material = {"PSKey": pskey, "Server": env["GALLENEX_SMTP_SERVER"],
            "SMTPUsername": encrypt(env["GALLENEX_SMTP_USER"]),
            "SMTPPassword": encrypt(env["GALLENEX_SMTP_PASSWORD"])}
settings = {"CEDisplayName": env["GALLENEX_DISPLAY_NAME"], "CEFromAddress": env["GALLENEX_FROM"]}

folder = os.path.join(env["MONO_REGISTRY_PATH"], "LocalMachine", "software", "cylebex", "gallenex")
os.makedirs(folder, exist_ok=True)
with open(os.path.join(folder, "values.xml"), "w") as f:
    f.write('<values><value name="Material" type="string">%s</value>'
            '<value name="CESettings" type="string">%s</value></values>\n'
            % (escape(json.dumps(material)), escape(json.dumps(settings))))
