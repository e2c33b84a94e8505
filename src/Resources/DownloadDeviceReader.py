# Run by a second, hidden ElreVia instance (--runscript). Its talk to the device goes through the
# host's script engine, which is not here: "projects" and "online" are that engine's objects.
import sys

project_path, device_type, device_id, device_version, gateway, address, codes_path = sys.argv[1:8]

project = projects.open(project_path)
device = online.create_online_device(gateway, address, int(device_type), device_id, device_version)
device.connect()
with open(codes_path) as codes_in:
    codes = [int(line) for line in codes_in if line.strip()]
with open(codes_path + ".out", "w") as codes_out:
    for code in codes:
        codes_out.write("UDINT#%d" % device.read_product_value(code))
device.disconnect()
project.close()
