/*
 * cordbg: the debugger bridge the classes of Sydazo.Windows.Debugger import with [DllImport("cordbg")].
 * Each export forwards through a slot to the managed engine (CordbgEngine.dll beside this library),
 * which drives the debuggee through Mono's soft debugger. On the first call the library opens the
 * engine in the caller's domain and calls Cordbg.Engine.Register(), which fills the slots through
 * cordbg_set. The signature decoders are pure functions and stay here.
 * Strings are UTF-16 (uint16_t), as Mono marshals LPWStr.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* The embedding API of the running mono, resolved from the executable at load time. */
extern void *mono_domain_get(void);
extern void *mono_get_root_domain(void);
extern void *mono_thread_attach(void *domain);
extern void *mono_domain_assembly_open(void *domain, const char *name);
extern void *mono_assembly_get_image(void *assembly);
extern void *mono_class_from_name(void *image, const char *name_space, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);

typedef void *handle;

/* Every forwarded export: return type, name, parameters, arguments. */
#define CORDBG_EXPORTS(X, V) \
	V(DebuggeeRelease, (void), ()) \
	X(int, DebuggeeRun, (const uint16_t *filename), (filename)) \
	V(DebuggeeKill, (void), ()) \
	X(int, DebuggeeIsActive, (void), ()) \
	X(int, DebuggeeIsProcessActive, (void), ()) \
	V(DebuggeeStepOver, (void), ()) \
	V(DebuggeeGo, (void), ()) \
	V(DebuggeeStepIn, (void), ()) \
	X(int, DebuggeeSourceVisible, (void), ()) \
	X(int, DebuggeeGetSource, (uint16_t *filename, int length, int *startLine, int *startColumn, int *endLine, int *endColumn), \
		(filename, length, startLine, startColumn, endLine, endColumn)) \
	X(int, BreakpointSet, (const uint16_t *text), (text)) \
	V(BreakpointRemove, (const uint16_t *text), (text)) \
	X(handle, ChainAlloc, (void), ()) \
	V(ChainRelease, (handle *chain), (chain)) \
	X(int, ChainGetFrameCount, (handle chain), (chain)) \
	X(handle, ChainGetFrameAt, (handle chain, int index), (chain, index)) \
	X(handle, StringAllocIF, (handle value), (value)) \
	V(StringReleaseIF, (handle *str), (str)) \
	X(int, StringGetLength, (handle str), (str)) \
	V(StringGetContent, (handle str, int allocsize, int *wrotesize, uint16_t *buffer), (str, allocsize, wrotesize, buffer)) \
	V(SigGetNameFromToken, (handle module, uint32_t token, uint16_t *buffer), (module, token, buffer)) \
	X(int, ValueIsNull, (handle value), (value)) \
	X(int, ValueGetSignature, (handle value, uint8_t *data, int length), (value, data, length)) \
	V(ValueGetText, (handle value, uint16_t *buffer, int capacity), (value, buffer, capacity)) \
	V(ValueRelease, (handle *value), (value)) \
	X(int, ObjectGetFieldCount, (handle value), (value)) \
	X(handle, ObjectGetField, (handle value, int index, uint16_t *name, int capacity), (value, index, name, capacity)) \
	X(handle, ObjectGetSuperClass, (handle value), (value)) \
	X(int, ArrayGetLength, (handle value), (value)) \
	X(handle, ArrayGetElement, (handle value, int index), (value, index)) \
	V(FrameGetFunctionName, (handle frame, uint16_t *buffer, int capacity), (frame, buffer, capacity)) \
	V(FrameGetClassName, (handle frame, uint16_t *buffer, int capacity), (frame, buffer, capacity)) \
	X(int, FrameGetVarCount, (handle frame, int kind), (frame, kind)) \
	X(handle, FrameGetVar, (handle frame, int kind, int index, uint16_t *name, int capacity), (frame, kind, index, name, capacity)) \
	X(handle, FrameGetThis, (handle frame), (frame)) \
	V(FrameRelease, (handle *frame), (frame))

static void cordbg_init(void);
static pthread_once_t cordbg_once = PTHREAD_ONCE_INIT;

#define SLOT(ret, name, params, args) static ret (*slot_##name) params;
#define SLOTV(name, params, args) static void (*slot_##name) params;
CORDBG_EXPORTS(SLOT, SLOTV)
static void (*slot_DebuggeeAlloc)(void);

#define FORWARD(ret, name, params, args) \
	ret name params { pthread_once(&cordbg_once, cordbg_init); return slot_##name args; }
#define FORWARDV(name, params, args) \
	void name params { pthread_once(&cordbg_once, cordbg_init); slot_##name args; }
CORDBG_EXPORTS(FORWARD, FORWARDV)

#define ENTRY(ret, name, params, args) { #name, (void **)&slot_##name },
#define ENTRYV(name, params, args) { #name, (void **)&slot_##name },
static const struct { const char *name; void **slot; } cordbg_slots[] = {
	CORDBG_EXPORTS(ENTRY, ENTRYV) { "DebuggeeAlloc", (void **)&slot_DebuggeeAlloc } };

/* The setter the engine's Register calls for each slot. It must not start the first-call init. */
void cordbg_set(const char *name, void *fn)
{
	size_t i;
	for (i = 0; i < sizeof cordbg_slots / sizeof cordbg_slots[0]; i++)
		if (strcmp(cordbg_slots[i].name, name) == 0)
			*cordbg_slots[i].slot = fn;
}

/* Opens the engine assembly beside this library and calls its Register(). */
static void cordbg_init(void)
{
	Dl_info info;
	char path[PATH_MAX];
	char *slash;
	void *domain, *assembly, *klass, *method, *exc = NULL;
	if (!dladdr((void *)cordbg_init, &info) || !realpath(info.dli_fname, path))
		return;
	slash = strrchr(path, '/');
	strcpy(slash + 1, "CordbgEngine.dll");
	domain = mono_domain_get();
	if (!domain)
	{
		domain = mono_get_root_domain();
		mono_thread_attach(domain);
	}
	assembly = mono_domain_assembly_open(domain, path);
	if (!assembly)
		return;
	klass = mono_class_from_name(mono_assembly_get_image(assembly), "Cordbg", "Engine");
	method = klass ? mono_class_get_method_from_name(klass, "Register", 0) : NULL;
	if (method)
		mono_runtime_invoke(method, NULL, NULL, &exc);
}

/* The two callbacks of DebuggeeAlloc, kept here and reached by the engine through the trampolines. */
static void (*cordbg_on_exception)(handle value);
static void (*cordbg_on_exit)(void);

void DebuggeeAlloc(void (*exception)(handle value), void (*exit)(void))
{
	pthread_once(&cordbg_once, cordbg_init);
	cordbg_on_exception = exception;
	cordbg_on_exit = exit;
	slot_DebuggeeAlloc();
}

void cordbg_exception(handle value)
{
	if (cordbg_on_exception)
		cordbg_on_exception(value);
}

void cordbg_exit(void)
{
	if (cordbg_on_exit)
		cordbg_on_exit();
}

/* ECMA-335 II.23.2: an unsigned compressed integer; returns the bytes read. */
int SigUncompressData(const uint8_t *data, int index, uint32_t *value)
{
	const uint8_t *p = data + index;
	if ((p[0] & 0x80) == 0)
	{
		*value = p[0];
		return 1;
	}
	if ((p[0] & 0xc0) == 0x80)
	{
		*value = ((uint32_t)(p[0] & 0x3f) << 8) | p[1];
		return 2;
	}
	*value = ((uint32_t)(p[0] & 0x1f) << 24) | ((uint32_t)p[1] << 16) | ((uint32_t)p[2] << 8) | p[3];
	return 4;
}

/* A compressed TypeDefOrRef coded index, turned into a metadata token. */
int SigUncompressToken(const uint8_t *data, int index, uint32_t *token)
{
	static const uint32_t tables[] = { 0x02000000, 0x01000000, 0x1b000000, 0x72000000 };
	uint32_t coded;
	int read = SigUncompressData(data, index, &coded);
	*token = tables[coded & 3] | (coded >> 2);
	return read;
}

/* A signed compressed integer: the sign bit is rotated into bit 0. */
int SigUncompressSignedInt(const uint8_t *data, int index, int32_t *value)
{
	uint32_t raw;
	int read = SigUncompressData(data, index, &raw);
	int32_t v = (int32_t)(raw >> 1);
	if (raw & 1)
		v |= read == 1 ? (int32_t)0xffffffc0 : read == 2 ? (int32_t)0xffffe000 : (int32_t)0xf0000000;
	*value = v;
	return read;
}
