/*
 * Stand-in for the Windows API entry points the editor and the IDE P/Invoke (imm32, user32,
 * kernel32), built as libwin32.so and mapped to with Mono <dllmap> entries in Editor.dll.config
 * and SydazoIDE.exe.config. Plain C on Linux:
 *  - imm32: one input context per window, holding the composition window's place and font. No
 *    finished composition is ever left in it: X input methods hand composed text to Mono as
 *    characters.
 *  - user32: ShowWindow and SetForegroundWindow keep each window's shown state and the foreground
 *    window; SendMessage reaches no native control here and answers 0 (not handled).
 *  - kernel32: GetVersionEx reports the running kernel from uname.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <sys/utsname.h>

#define SW_HIDE 0
#define VER_PLATFORM_WIN32_NT 2

typedef struct { int32_t dwStyle; int32_t x, y; int32_t left, top, right, bottom; } COMPOSITIONFORM;
typedef struct {
	int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
	uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
	uint16_t lfFaceName[32];
} LOGFONTW;
typedef struct {
	int32_t dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
	char szCSDVersion[128];
} OSVERSIONINFOA;

/* One per window: the input context, and the window's shown state. */
typedef struct Window {
	void *hwnd;
	COMPOSITIONFORM form;
	LOGFONTW font;
	int visible;
	struct Window *next;
} Window;

static Window *windows;
static void *foreground;

static Window *window(void *hwnd)
{
	Window *w;
	for (w = windows; w; w = w->next)
		if (w->hwnd == hwnd)
			return w;
	w = calloc(1, sizeof(Window));
	w->hwnd = hwnd;
	w->visible = 1;
	w->next = windows;
	windows = w;
	return w;
}

/* imm32 */

void *ImmGetContext(void *hwnd) { return window(hwnd); }

int ImmReleaseContext(void *hwnd, void *himc) { return himc != NULL; }

/* Bytes of the finished composition: none is ever left here. */
int32_t ImmGetCompositionStringW(Window *himc, uint32_t index, void *buffer, uint32_t length) { return 0; }

int ImmSetCompositionWindow(Window *himc, const COMPOSITIONFORM *form) { himc->form = *form; return 1; }

int ImmSetCompositionFontW(Window *himc, const LOGFONTW *font) { himc->font = *font; return 1; }

/* user32 */

/* Nonzero when the window was shown before. */
int ShowWindow(void *hwnd, int command)
{
	Window *w = window(hwnd);
	int was = w->visible;
	w->visible = command != SW_HIDE;
	return was;
}

int SetForegroundWindow(void *hwnd) { foreground = hwnd; return 1; }

intptr_t SendMessageW(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageA(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessage(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }

/* kernel32 */

int GetVersionExA(OSVERSIONINFOA *info)
{
	struct utsname u;
	if (info == NULL || info->dwOSVersionInfoSize < (int32_t)sizeof(OSVERSIONINFOA) || uname(&u) != 0)
		return 0;
	info->dwMajorVersion = info->dwMinorVersion = info->dwBuildNumber = 0;
	sscanf(u.release, "%d.%d.%d", &info->dwMajorVersion, &info->dwMinorVersion, &info->dwBuildNumber);
	info->dwPlatformId = VER_PLATFORM_WIN32_NT;
	snprintf(info->szCSDVersion, sizeof info->szCSDVersion, "%s %s", u.sysname, u.release);
	return 1;
}

int GetVersionEx(OSVERSIONINFOA *info) { return GetVersionExA(info); }
