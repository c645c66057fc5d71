OUT := $(CURDIR)/stubs/out
STUB_ENV := MONO_IOMAP=all LD_PRELOAD=$(OUT)/pty_modem.so LD_LIBRARY_PATH=$(OUT)

.PHONY: build test run

build: $(OUT)/libspv40_hid.so $(OUT)/pty_modem.so
	dotnet build src

$(OUT)/libspv40_hid.so: stubs/spv40_hid.c
	mkdir -p $(OUT)
	gcc -shared -fPIC -O2 -Wall -o $@ $<

$(OUT)/pty_modem.so: stubs/pty_modem.c
	mkdir -p $(OUT)
	gcc -shared -fPIC -O2 -Wall -o $@ $< -ldl

test: build
	$(STUB_ENV) xvfb-run -a dotnet test tests/spv40_odt.Tests.csproj

# make run [APP=file.bin]: the board stand-in serves /dev/ttyUSB9 until the program exits.
run: build
	python3 stubs/spv40_device.py & dev=$$!; \
	$(STUB_ENV) mono src/bin/Debug/net48/spv40_odt.exe $(APP); \
	kill $$dev
