/*
 * Stand-in for the Windows API entry points the editor and the IDE P/Invoke (imm32, user32,
 * kernel32), built as libwin32.so and mapped to with Mono <dllmap> entries in Editor.dll.config
 * and SydazoIDE.exe.config. Plain C on Linux:
 *  - imm32: the window is its own input context. No finished composition is ever left in it: X
 *    input methods hand composed text to Mono as characters.
 *  - user32: ShowWindow and SetForegroundWindow have nothing to act on here and report success;
 *    SendMessage reaches no native control here and answers 0 (not handled).
 *  - kernel32: GetVersionEx reports the running kernel from uname.
 */
#include <stdint.h>
#include <stdio.h>
#include <sys/utsname.h>

#define VER_PLATFORM_WIN32_NT 2

typedef struct {
	int32_t dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
	char szCSDVersion[128];
} OSVERSIONINFOA;

/* imm32 */

void *ImmGetContext(void *hwnd) { return hwnd; }

int ImmReleaseContext(void *hwnd, void *himc) { return 1; }

/* Bytes of the finished composition: none is ever left here. */
int32_t ImmGetCompositionStringW(void *himc, uint32_t index, void *buffer, uint32_t length) { return 0; }

int ImmSetCompositionWindow(void *himc, const void *form) { return 1; }

int ImmSetCompositionFontW(void *himc, const void *font) { return 1; }

/* user32 */

int ShowWindow(void *hwnd, int command) { return 1; }

int SetForegroundWindow(void *hwnd) { return 1; }

intptr_t SendMessageA(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessage(void *hwnd, uint32_t msg, uintptr_t wparam, intptr_t lparam) { return 0; }

/* kernel32 */

int GetVersionEx(OSVERSIONINFOA *info)
{
	struct utsname u;
	if (uname(&u) != 0)
		return 0;
	info->dwMajorVersion = info->dwMinorVersion = info->dwBuildNumber = 0;
	sscanf(u.release, "%d.%d.%d", &info->dwMajorVersion, &info->dwMinorVersion, &info->dwBuildNumber);
	info->dwPlatformId = VER_PLATFORM_WIN32_NT;
	snprintf(info->szCSDVersion, sizeof info->szCSDVersion, "%s %s", u.sysname, u.release);
	return 1;
}
