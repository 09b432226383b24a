/* Stand-in for FindExecutable of shell32.dll (a Windows library), which Mono loads in its place
 * through the dllmap in WBizLogics.dll.config. For a file it answers the program this machine
 * associates with the file's type: the MIME type of its extension (<data dir>/mime/globs of
 * shared-mime-info, else /etc/mime.types), the first desktop entry listing that type
 * (<data dir>/applications/mimeinfo.cache, else the MimeType= lines of the entries there), and
 * that entry's Exec= program, found on PATH. Data dirs: $XDG_DATA_HOME (~/.local/share), then
 * $XDG_DATA_DIRS (/usr/local/share:/usr/share). Returns 42 (above 32: found) with the program
 * in lpResult, 31 (SE_ERR_NOASSOC) with an empty result when there is none, 2 for a missing file.
 * Build: gcc -shared -fPIC -o libshell32.so shell32.c */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define MAX_PATH 260
#define LINE 4096

/* Calls fn(dir, arg) for each data dir in order until it returns non-zero. */
static int each_data_dir(int (*fn)(const char *, void *), void *arg)
{
    char home[LINE], dirs[LINE];
    const char *h = getenv("XDG_DATA_HOME"), *d = getenv("XDG_DATA_DIRS");
    if (h && *h) snprintf(home, sizeof home, "%s", h);
    else snprintf(home, sizeof home, "%s/.local/share", getenv("HOME") ? getenv("HOME") : "");
    if (fn(home, arg)) return 1;
    snprintf(dirs, sizeof dirs, "%s", d && *d ? d : "/usr/local/share:/usr/share");
    for (char *s = NULL, *p = strtok_r(dirs, ":", &s); p; p = strtok_r(NULL, ":", &s))
        if (fn(p, arg)) return 1;
    return 0;
}

struct find { const char *key; char out[LINE]; };

/* mime/globs lines are "type:*.ext". */
static int mime_from_globs(const char *dir, void *arg)
{
    struct find *f = arg;
    char path[LINE], line[LINE];
    snprintf(path, sizeof path, "%s/mime/globs", dir);
    FILE *fp = fopen(path, "r");
    if (!fp) return 0;
    while (fgets(line, sizeof line, fp)) {
        char *glob = strchr(line, ':');
        if (line[0] == '#' || !glob) continue;
        *glob++ = 0;
        glob[strcspn(glob, "\r\n")] = 0;
        if (glob[0] == '*' && strcasecmp(glob + 1, f->key) == 0) { snprintf(f->out, LINE, "%s", line); break; }
    }
    fclose(fp);
    return f->out[0] != 0;
}

/* /etc/mime.types lines are "type ext ext ...", the extensions without their dot. */
static int mime_from_mime_types(struct find *f)
{
    char line[LINE];
    FILE *fp = fopen("/etc/mime.types", "r");
    if (!fp) return 0;
    while (!f->out[0] && fgets(line, sizeof line, fp)) {
        char *s = NULL, *type = strtok_r(line, " \t\r\n", &s);
        if (!type || type[0] == '#') continue;
        for (char *e = strtok_r(NULL, " \t\r\n", &s); e; e = strtok_r(NULL, " \t\r\n", &s))
            if (strcasecmp(e, f->key + 1) == 0) { snprintf(f->out, LINE, "%s", type); break; }
    }
    fclose(fp);
    return f->out[0] != 0;
}

/* The value of "key=" in a desktop entry file, or 0. */
static int entry_value(const char *path, const char *key, char *out)
{
    char line[LINE];
    size_t n = strlen(key);
    FILE *fp = fopen(path, "r");
    if (!fp) return 0;
    out[0] = 0;
    while (fgets(line, sizeof line, fp))
        if (strncmp(line, key, n) == 0 && line[n] == '=') {
            line[strcspn(line, "\r\n")] = 0;
            snprintf(out, LINE, "%s", line + n + 1);
            break;
        }
    fclose(fp);
    return out[0] != 0;
}

/* Whether a ';'-separated list holds the item. */
static int in_list(const char *list, const char *item)
{
    size_t n = strlen(item);
    for (const char *p = list; (p = strstr(p, item)); p += n)
        if ((p == list || p[-1] == ';') && (p[n] == ';' || p[n] == 0)) return 1;
    return 0;
}

/* The path of the first desktop entry in dir/applications that lists the MIME type. */
static int entry_for_mime(const char *dir, void *arg)
{
    struct find *f = arg;
    char apps[LINE], path[LINE], line[LINE];
    size_t n = strlen(f->key);
    snprintf(apps, sizeof apps, "%s/applications", dir);
    snprintf(path, sizeof path, "%s/mimeinfo.cache", apps);
    FILE *fp = fopen(path, "r");
    if (fp) {
        while (fgets(line, sizeof line, fp))
            if (strncmp(line, f->key, n) == 0 && line[n] == '=') {
                line[n + 1 + strcspn(line + n + 1, ";\r\n")] = 0;
                snprintf(f->out, LINE, "%s/%s", apps, line + n + 1);
                break;
            }
        fclose(fp);
        if (f->out[0]) return 1;
    }
    DIR *dp = opendir(apps);
    if (!dp) return 0;
    for (struct dirent *de; !f->out[0] && (de = readdir(dp));) {
        size_t len = strlen(de->d_name);
        if (len < 8 || strcmp(de->d_name + len - 8, ".desktop") != 0) continue;
        snprintf(path, sizeof path, "%s/%s", apps, de->d_name);
        if (entry_value(path, "MimeType", line) && in_list(line, f->key)) snprintf(f->out, LINE, "%s", path);
    }
    closedir(dp);
    return f->out[0] != 0;
}

/* The program of an Exec= command line: its first word, looked up on PATH. */
static void program_of(const char *exec, char *out)
{
    char prog[LINE], path[LINE], dirs[LINE];
    const char *p = getenv("PATH");
    sscanf(exec, "%4095s", prog);
    if (prog[0] == '"') { memmove(prog, prog + 1, strlen(prog)); prog[strcspn(prog, "\"")] = 0; }
    snprintf(out, LINE, "%s", prog);
    if (strchr(prog, '/')) return;
    snprintf(dirs, sizeof dirs, "%s", p ? p : "/usr/bin:/bin");
    for (char *s = NULL, *d = strtok_r(dirs, ":", &s); d; d = strtok_r(NULL, ":", &s)) {
        snprintf(path, sizeof path, "%s/%s", d, prog);
        if (access(path, X_OK) == 0) { snprintf(out, LINE, "%s", path); return; }
    }
}

long FindExecutable(const char *lpFile, const char *lpDirectory, char *lpResult)
{
    struct find mime = { 0 }, entry = { 0 };
    char exec[LINE], program[LINE];
    const char *base = strrchr(lpFile, '/') ? strrchr(lpFile, '/') + 1 : lpFile;
    (void)lpDirectory;
    lpResult[0] = 0;
    if (access(lpFile, F_OK) != 0) return 2;
    if (!(mime.key = strrchr(base, '.'))) return 31;
    if (!each_data_dir(mime_from_globs, &mime) && !mime_from_mime_types(&mime)) return 31;
    entry.key = mime.out;
    if (!each_data_dir(entry_for_mime, &entry) || !entry_value(entry.out, "Exec", exec)) return 31;
    program_of(exec, program);
    snprintf(lpResult, MAX_PATH, "%s", program);
    return 42;
}
