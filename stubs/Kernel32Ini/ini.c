/*
 * Stand-in for kernel32's INI file functions GetPrivateProfileString and
 * WritePrivateProfileString (ANSI forms), which Mono on Linux does not have. A dllmap in the
 * program's .config sends just these two entry points here; on Windows kernel32 serves them.
 * Sections and keys match without regard to case; backslashes in the file path are read as
 * slashes. Written files use CRLF line ends, as Windows writes them.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **line; int count; } Lines;

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = 0;
    return s;
}

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

/* Reads the file's lines (without their line ends); an unreadable file gives no lines. */
static Lines read_lines(const char *path)
{
    Lines l = { NULL, 0 };
    char *name = unix_path(path), *buf = NULL, *p, *nl;
    FILE *f = fopen(name, "rb");
    long size;
    free(name);
    if (!f) return l;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(size + 1);
    size = (long)fread(buf, 1, size, f);
    buf[size] = 0;
    fclose(f);
    for (p = buf; *p; p = nl + 1) {
        size_t len;
        nl = strchr(p, '\n');
        if (!nl) nl = p + strlen(p) - 1;
        len = nl + 1 - p;
        l.line = realloc(l.line, sizeof(char *) * (l.count + 1));
        l.line[l.count] = strndup(p, len);
        l.line[l.count][strcspn(l.line[l.count], "\r\n")] = 0;
        l.count++;
    }
    free(buf);
    return l;
}

static void free_lines(Lines *l)
{
    int i;
    for (i = 0; i < l->count; i++) free(l->line[i]);
    free(l->line);
}

/* 1 when the line is a section header; *name then holds a copy of its trimmed name. */
static int section_name(const char *line, char **name)
{
    char *copy = strdup(line), *s = trim(copy), *close;
    if (*s != '[' || !(close = strchr(s, ']'))) { free(copy); return 0; }
    *close = 0;
    *name = strdup(trim(s + 1));
    free(copy);
    return 1;
}

/* 1 when the line is "key=value" for the given key; *value then points into the line. */
static int key_value(char *line, const char *key, char **value)
{
    char *eq = strchr(line, '='), *t = line, *e;
    while (isspace((unsigned char)*t)) t++;
    if (!eq || *t == ';' || *t == '[') return 0;
    for (e = eq; e > t && isspace((unsigned char)e[-1]); e--) ;
    if ((size_t)(e - t) != strlen(key) || strncasecmp(t, key, e - t) != 0) return 0;
    *value = trim(eq + 1);
    return 1;
}

/* Finds the section's header line and the line after its last entry; -1 when it is missing. */
static int find_section(Lines *l, const char *section, int *end)
{
    int i, start = -1;
    char *name;
    for (i = 0; i < l->count; i++) {
        if (section_name(l->line[i], &name)) {
            int same = strcasecmp(name, section) == 0;
            free(name);
            if (start >= 0) break;
            if (same) start = i;
        }
    }
    *end = i;
    return start;
}

long GetPrivateProfileString(const char *section, const char *key, const char *def,
                             char *buffer, unsigned int size, const char *file)
{
    Lines l = read_lines(file);
    const char *result = def ? def : "";
    char *value = NULL, *copy = NULL;
    int start, end, i;
    size_t len;
    if (section && key && (start = find_section(&l, section, &end)) >= 0) {
        for (i = start + 1; i < end; i++) {
            if (key_value(l.line[i], key, &value)) {
                len = strlen(value);
                if (len >= 2 && (value[0] == '"' || value[0] == '\'') && value[len - 1] == value[0]) {
                    value[len - 1] = 0;
                    value++;
                }
                result = value;
                break;
            }
        }
    }
    copy = strdup(result);
    len = size == 0 ? 0 : strlen(copy) < size - 1 ? strlen(copy) : size - 1;
    if (size > 0) {
        memcpy(buffer, copy, len);
        buffer[len] = 0;
    }
    free(copy);
    free_lines(&l);
    return (long)len;
}

/* A null key removes the section, a null value removes the key; otherwise the key is set,
   and the file, the section and the key are made when missing. Returns 1, or 0 on failure. */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    Lines l = read_lines(file);
    char *old, *path;
    int start, end, i, at = -1, skip_from = -1, skip_to = -1;
    FILE *f;
    if (!section) { free_lines(&l); return 0; }
    start = find_section(&l, section, &end);
    if (start >= 0) {
        while (end > start + 1 && *trim(l.line[end - 1]) == 0) end--;
        if (!key) { skip_from = start; skip_to = end; }
        else {
            for (i = start + 1; i < end; i++)
                if (key_value(l.line[i], key, &old)) { skip_from = i; skip_to = i + 1; break; }
            at = skip_from >= 0 ? skip_from : end;
        }
    }
    path = unix_path(file);
    f = fopen(path, "wb");
    free(path);
    if (!f) { free_lines(&l); return 0; }
    for (i = 0; i <= l.count; i++) {
        if (i == at && key && value) fprintf(f, "%s=%s\r\n", key, value);
        if (i == l.count) break;
        if (i >= skip_from && i < skip_to) continue;
        fprintf(f, "%s\r\n", l.line[i]);
    }
    if (start < 0 && key && value) fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
    fclose(f);
    free_lines(&l);
    return 1;
}
