/*
 * Stand-in for the Windows shell's ShellExecute (shell32.dll), which Mono on Linux lacks.
 * Built as libshell32.so beside the program, where Mono finds it for shell32.dll.
 * It opens nothing: it prints the operation, file and parameters it was asked for on
 * standard output and returns a value above 32, success as ShellExecute gives it.
 */
#include <stdio.h>

void *ShellExecute(void *hwnd, const char *lpOperation, const char *lpFile, const char *lpParam, const char *lpDirectory, int nShowCmd)
{
	printf("ShellExecute: %s \"%s\" \"%s\"\n", lpOperation, lpFile, lpParam);
	fflush(stdout);
	return (void *)33;
}
