/* Stand-in for the three Windows user32.dll calls that Init.Awake makes (not the real library):
   no-ops that succeed, built as libuser32.dll.so beside the program. */
#include <stdint.h>

intptr_t SetWindowLong(intptr_t hwnd, int index, int value) { return 1; }
int SetWindowPos(intptr_t hwnd, int after, int x, int y, int cx, int cy, unsigned flags) { return 1; }
intptr_t GetForegroundWindow(void) { return 1; }
