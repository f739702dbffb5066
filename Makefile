# Builds the binding into build/Clutter.dll with its dll config, the native stand-ins of stubs/
# into build/, and the NUnit tests of tests/; `make check` runs the tests on a virtual display,
# and `make run` the example.
MCS = mcs
XVFB = xvfb-run -a -s "-screen 0 1024x768x24"

SOURCES = $(wildcard src/*.cs)
TESTS = $(wildcard tests/*.cs)
STUBS = $(wildcard stubs/*.c)
EXAMPLE = Example.exe ../example/image.png ../stubs/clip.ogg

all: build/Clutter.dll build/Clutter.dll.config build/libclutter-stubs.so

build/Clutter.dll: $(SOURCES)
	mkdir -p build
	$(MCS) -target:library -nowarn:0169,0414,0618,0649 -pkg:glib-sharp-2.0 -out:$@ $(SOURCES)

build/Clutter.dll.config: src/Clutter.dll.config
	mkdir -p build
	cp $< $@

build/libclutter-stubs.so: $(STUBS)
	mkdir -p build
	gcc -shared -fPIC -o $@ $(STUBS) -Wno-deprecated-declarations $$(pkg-config --cflags --libs clutter-1.0 gstreamer-1.0)

build/ClutterTests.dll: all $(TESTS)
	$(MCS) -target:library -nowarn:0618 -pkg:glib-sharp-2.0 -pkg:nunit -r:build/Clutter.dll -out:$@ $(TESTS)

build/Example.exe: all example/Example.cs
	$(MCS) -pkg:glib-sharp-2.0 -r:build/Clutter.dll -out:$@ example/Example.cs

# Starts the example, on a virtual display where there is none.
run: build/Example.exe
	cd build && if [ -n "$$DISPLAY" ]; then mono $(EXAMPLE); else $(XVFB) mono $(EXAMPLE); fi

check: build/ClutterTests.dll
	cd build && $(XVFB) nunit-console -nologo -noshadow ClutterTests.dll

clean:
	rm -rf build TestResult.xml

.PHONY: all run check clean
