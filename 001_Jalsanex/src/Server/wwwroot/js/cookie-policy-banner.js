// Stores the visitor's choice in the "cookie-consent" cookie ("all" or "required") and reloads,
// after which the banner is no longer rendered.
document.querySelectorAll('#cookie-policy-banner [data-cookie-consent]').forEach(function (anchor) {
    anchor.addEventListener('click', function (e) {
        e.preventDefault();
        document.cookie = 'cookie-consent=' + anchor.getAttribute('data-cookie-consent') + '; path=/; max-age=31536000; samesite=lax';
        location.reload();
    });
});
