/* Stand-in for user32.dll's SendMessage (there is no user32 here): each message goes to the one
   window procedure that the managed stand-in code registers with SetWindowProc, which delivers it
   to the window that owns the handle and returns the message's result. */
#include <stdint.h>

typedef intptr_t (*WindowProc)(intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam);

static WindowProc s_windowProc;

void SetWindowProc(WindowProc windowProc)
{
    s_windowProc = windowProc;
}

intptr_t SendMessageW(intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    return s_windowProc ? s_windowProc(hWnd, msg, wParam, lParam) : 0;
}
