/* Stands in for the phone's native pose detector (libnative-lib-tt takes the camera frames, libnative-lib-kw gives the pose): it gives back the pose the host set with setPose. */
#include <string.h>

#define MAX_PERSON 2
#define POINTS_XY 28 /* 14 (x,y) points per person, in ImiDecive's order */

static int pose_num, pose_width, pose_height, pose_orientation;
static float pose_points[MAX_PERSON * POINTS_XY];

/* The camera frame (RGBA); the stand-in does not read it. */
void setData(unsigned char *data, int size, int width, int height, int rotation)
{
}

/* The host's pose: num people (0 to 2), POINTS_XY floats each, the image size and orientation. */
void setPose(int num, const float *points, int width, int height, int orientation)
{
    if (num < 0) num = 0;
    if (num > MAX_PERSON) num = MAX_PERSON;
    pose_num = num;
    if (num > 0) memcpy(pose_points, points, sizeof(float) * num * POINTS_XY);
    pose_width = width;
    pose_height = height;
    pose_orientation = orientation;
}

int getWidth(void) { return pose_width; }
int getHeight(void) { return pose_height; }
int getOrientation(void) { return pose_orientation; }
int getSkeletonNum(void) { return pose_num; }

void getData(float *out)
{
    memcpy(out, pose_points, sizeof(float) * pose_num * POINTS_XY);
}
