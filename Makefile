# Builds the device stand-ins in stubs/ and the projects, then runs the tests.
STUBS = stubs/libcoredll.so stubs/libcellcore.so stubs/libNativeIconPowerButtonControl.so

test: $(STUBS)
	LD_LIBRARY_PATH=$(CURDIR)/stubs dotnet test tests

stubs/lib%.so: stubs/%.c
	gcc -shared -fPIC -Wall -o $@ $< -lpthread
