/*
 * Stand-in for Simple MAPI (mapi32.dll): MAPISendMail, as EmailController calls it.
 * There is no mail program here: the message (subject, attachment paths, body) is written as a
 * text file into the folder named by the environment variable BRIDGE_MAIL_OUTBOX (default: the
 * current directory), named mail-YYYYMMDD-HHMMSS-PID-N.txt. The file reads:
 *
 *   Subject: <subject>
 *   Attachment: <path>        (one line per attachment)
 *                             (an empty line)
 *   <body>
 *
 * Returns SUCCESS_SUCCESS (0), or MAPI_E_FAILURE (2) when the file cannot be written.
 * The structs follow MAPI.h: ULONG and FLAGS are 32 bits, pointers and handles native size.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE  2

typedef uint32_t ULONG;
typedef uint32_t FLAGS;

typedef struct
{
    ULONG ulReserved;
    FLAGS flFlags;
    ULONG nPosition;
    char *lpszPathName;
    char *lpszFileName;
    void *lpFileType;
} MapiFileDesc;

typedef struct
{
    ULONG ulReserved;
    char *lpszSubject;
    char *lpszNoteText;
    char *lpszMessageType;
    char *lpszDateReceived;
    char *lpszConversationID;
    FLAGS flFlags;
    void *lpOriginator;
    ULONG nRecipCount;
    void *lpRecips;
    ULONG nFileCount;
    MapiFileDesc *lpFiles;
} MapiMessage;

static FILE *open_outbox_file(void)
{
    static unsigned counter = 0;
    const char *dir = getenv("BRIDGE_MAIL_OUTBOX");
    char stamp[32];
    char path[4096];
    time_t now = time(NULL);
    FILE *f = NULL;

    if (dir == NULL || dir[0] == '\0')
        dir = ".";
    strftime(stamp, sizeof stamp, "%Y%m%d-%H%M%S", localtime(&now));
    /* "x": never overwrite an earlier message, take the next number instead */
    for (int tries = 0; f == NULL && tries < 1000; tries++)
    {
        snprintf(path, sizeof path, "%s/mail-%s-%d-%u.txt", dir, stamp, (int)getpid(), counter++);
        f = fopen(path, "wx");
    }
    return f;
}

ULONG MAPISendMail(uintptr_t lhSession, uintptr_t ulUIParam, MapiMessage *lpMessage, FLAGS flFlags, ULONG ulReserved)
{
    FILE *f;
    (void)lhSession; (void)ulUIParam; (void)flFlags; (void)ulReserved;

    f = open_outbox_file();
    if (f == NULL)
        return MAPI_E_FAILURE;
    fprintf(f, "Subject: %s\n", lpMessage->lpszSubject ? lpMessage->lpszSubject : "");
    for (ULONG i = 0; i < lpMessage->nFileCount; i++)
        fprintf(f, "Attachment: %s\n", lpMessage->lpFiles[i].lpszPathName ? lpMessage->lpFiles[i].lpszPathName : "");
    fprintf(f, "\n%s\n", lpMessage->lpszNoteText ? lpMessage->lpszNoteText : "");
    return fclose(f) == 0 ? SUCCESS_SUCCESS : MAPI_E_FAILURE;
}
