# Builds the engine (Talnetec) into Talnetec.exe at the root, where the demo runs, and the effect
# plug-ins (TalnetecEffects) into data/effects, where EffectManager loads them.
MCS = mcs -nologo -debug
REFS = $(shell pkg-config --libs tao-opengl tao-sdl) -r:System.Drawing -r:System.Xml
ENGINE_SRC = $(shell find Talnetec -name '*.cs')
EFFECTS_SRC = $(shell find TalnetecEffects -name '*.cs')
TESTS_SRC = $(wildcard tests/*.cs)
EFFECTS = data/effects/TalnetecEffects.dll

all: Talnetec.exe $(EFFECTS)

Talnetec.exe: $(ENGINE_SRC)
	$(MCS) -out:$@ -main:Talnetec.KickStart $(REFS) $(ENGINE_SRC)

$(EFFECTS): $(EFFECTS_SRC) Talnetec.exe
	mkdir -p $(@D)
	$(MCS) -target:library -out:$@ $(REFS) $(shell pkg-config --libs tao-platform-windows) -r:Talnetec.exe $(EFFECTS_SRC)

Talnetec.Tests.dll: $(TESTS_SRC) Talnetec.exe $(EFFECTS)
	$(MCS) -target:library -out:$@ $(REFS) -r:Talnetec.exe -r:$(EFFECTS) $(shell pkg-config --libs nunit) $(TESTS_SRC)

test: Talnetec.Tests.dll
	SDL_AUDIODRIVER=dummy xvfb-run -a -s "-screen 0 1024x768x24" nunit-console -nologo -noshadow Talnetec.Tests.dll

run: all
	mono Talnetec.exe

.PHONY: all test run
