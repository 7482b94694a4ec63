/* Stand-in for the device's power button driver, NativeIconPowerButtonControl.dll, for running
 * on a desktop: each line read from standard input is one press of the power button. */
#include <pthread.h>
#include <stdio.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static pthread_t reader;
static int reading = 0;
static int presses = 0;
static int stopped = 0;

static void *read_presses(void *unused)
{
    int c;
    while ((c = getchar()) != EOF) {
        if (c != '\n')
            continue;
        pthread_mutex_lock(&lock);
        presses++;
        pthread_cond_broadcast(&changed);
        pthread_mutex_unlock(&lock);
    }
    return NULL;
}

static void say(const char *word)
{
    puts(word);
    fflush(stdout);
}

void NativeIconPowerButton_Start(void)
{
    pthread_mutex_lock(&lock);
    if (!reading && pthread_create(&reader, NULL, read_presses, NULL) == 0)
        reading = 1;
    pthread_mutex_unlock(&lock);
}

/* Returns at a press, or at once from Stop until Close. */
void NativeIconPowerButton_Wait(void)
{
    pthread_mutex_lock(&lock);
    while (!stopped && presses == 0)
        pthread_cond_wait(&changed, &lock);
    if (!stopped)
        presses--;
    pthread_mutex_unlock(&lock);
}

void NativeIconPowerButton_Stop(void)
{
    pthread_mutex_lock(&lock);
    stopped = 1;
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
}

void NativeIconPowerButton_Close(void)
{
    pthread_mutex_lock(&lock);
    stopped = 0;
    pthread_mutex_unlock(&lock);
}

void NativeIconPowerButton_SetStandbyMode(void)
{
    say("standby");
}

void NativeIconPowerButton_WakeFromStandby(void)
{
    say("wake");
}

void NativeIconPowerButton_SetSuspendMode(void)
{
    say("suspend");
}
