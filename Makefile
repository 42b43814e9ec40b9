# make test: builds src/, stubs/ and tests/ and runs the tests (naming each as it ends); make run: starts KapiKart against the stand-ins.
BIN = src/bin/Debug/net48
STUBS = stubs/bin/Debug/net48
DATA ?= stubs/hotel.json
PORT ?= 4001

NATIVE = $(CURDIR)/stubs/bin

build: $(NATIVE)/libbwusbapi.so $(NATIVE)/libLevelLock.so
	dotnet build src/KapiKart.csproj
	dotnet build stubs/Stubs.csproj

$(NATIVE)/lib%.so: stubs/%.c
	mkdir -p $(NATIVE) && gcc -shared -fPIC -o $@ $<

test: build
	LD_LIBRARY_PATH=$(NATIVE) MONO_IOMAP=all xvfb-run -a dotnet test tests/KapiKart.Tests --logger "console;verbosity=normal"

run: build
	rm -rf run && mkdir run && cp -r $(BIN)/. run/
	sed 's#https://4001.pmsapi.example#http://127.0.0.1:$(PORT)/#' $(BIN)/KapiKart.exe.config > run/KapiKart.exe.config
	printf '1001\nresepsiyon\n1234\n\n\n$(CURDIR)/stubs/Interface.sh\n' > run/Credentials.txt
	mono $(STUBS)/Stubs.exe $(DATA) $(PORT) & echo $$! > run/stubs.pid; \
	cd run && LD_LIBRARY_PATH=$(NATIVE) MONO_IOMAP=all mono KapiKart.exe; kill `cat stubs.pid`

.PHONY: build test run
