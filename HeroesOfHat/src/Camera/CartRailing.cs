using Microsoft.Xna.Framework;

namespace HeroesOfHat.Camera
{
    enum SplineDirection
    {
        Stopped,
        Left,
        Right
    }

    /// <summary>
    /// Moves a point along a Catmull-Rom curve through curvePoints, one segment at a time between
    /// p2 and p3.
    /// </summary>
    class SplineCart
    {
        // Each update moves the cart this part of a segment, one segment a second at 60 updates.
        const float CART_STEP = 1f / 60f;
        Vector2[] curvePoints;
        Vector2 cartPosition;
        SplineDirection cartDirection;
        float distancePercent;
        Vector2 p1, p2, p3, p4;
        int p2Index;

        /// <summary>
        /// Needs at least four points; the cart starts stopped at the second point, the start of
        /// the first segment.
        /// </summary>
        public SplineCart(params Vector2[] curvePoints)
        {
            this.curvePoints = curvePoints;
            this.p1 = curvePoints[0];
            this.p2 = curvePoints[1];
            this.p3 = curvePoints[2];
            this.p4 = curvePoints[3];
            this.cartDirection = SplineDirection.Stopped;
            this.cartPosition = curvePoints[1];
            this.p2Index = 1;
            this.distancePercent = 0;
        }

        public void Update()
        {
            if (this.cartDirection == SplineDirection.Stopped)
                return;
            // distancePercent heads for 1 going right and 0 going left, and stops there, at p3 or
            // p2.
            this.distancePercent = MathHelper.Clamp(this.distancePercent + (this.cartDirection == SplineDirection.Right ? CART_STEP : -CART_STEP), 0, 1);
            this.cartPosition = Vector2.CatmullRom(this.p1, this.p2, this.p3, this.p4, this.distancePercent);
            switch (this.cartDirection)
            {
                case SplineDirection.Right:
                    // Steps right only when the cart has reached p3, the end of the segment (the
                    // curve's float sum there can miss p3 by a rounding), and a further segment
                    // exists within the last four points.
                    if (this.distancePercent == 1 && this.p2Index + 1 < this.curvePoints.Length - 2)
                    {
                        int i = this.p2Index;
                        p1 = curvePoints[i];
                        p2 = curvePoints[i + 1];
                        p3 = curvePoints[i + 2];
                        p4 = curvePoints[i + 3];
                        this.p2Index++;
                        this.distancePercent = 0;
                    }
                    break;
                case SplineDirection.Left:
                    // Steps left only when the cart sits exactly on p2 and an earlier segment
                    // exists; it then starts at that segment's end.
                    if (this.cartPosition == this.p2 && this.p2Index > 1)
                    {
                        int i = this.p2Index;
                        p1 = curvePoints[i - 2];
                        p2 = curvePoints[i - 1];
                        p3 = curvePoints[i];
                        p4 = curvePoints[i + 1];
                        this.p2Index--;
                        this.distancePercent = 1;
                    }
                    break;
            }
        }

        public SplineDirection Direction
        {
            set { this.cartDirection = value; }
        }

    }
}
