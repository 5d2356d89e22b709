// The app's jobs, one test each, in headless Chromium against the app served as `npm start` serves it.
const { test, before, after } = require('node:test');
const assert = require('node:assert');
const { spawn } = require('node:child_process');
const fs = require('node:fs');
const path = require('node:path');
const { chromium } = require('playwright-core');

const app = 'http://127.0.0.1:8080';
const src = path.join(__dirname, '..', 'src');
const webConfig = fs.readFileSync(path.join(src, 'Web.config'), 'utf8');
const setting = key => webConfig.match(new RegExp(`key="${key}" value="([^"]*)"`))[1];
const sso = setting('ssourl');
const users = require('../stubs/sso/users.json');
const schedule = path.join(src, 'App_Data', 'schedule.json');
let server, browser;

before(async () => {
    server = spawn('bash', [path.join(__dirname, '..', 'scripts', 'serve.sh')], { detached: true, stdio: 'ignore' });
    for (let i = 0; i < 120; i++) { // Mono compiles the views at the first request
        try {
            if ((await fetch(app + '/Login')).ok && (await fetch(app + '/Home')).ok) break;
        } catch { }
        await new Promise(resolve => setTimeout(resolve, 1000));
    }
    browser = await chromium.launch({
        executablePath: '/usr/bin/chromium',
        args: ['--no-sandbox', '--disable-gpu', '--disable-background-networking', '--disable-component-update', '--disable-sync', '--no-first-run']
    });
});

after(async () => {
    await browser.close();
    process.kill(-server.pid);
});

// A new browser (and so a new session) on `pathname`; page.failed collects failed requests and script errors
// (not a request that a navigation cuts off: the login's, now and then, once it has answered and sent the page on).
async function open(pathname) {
    const page = await (await browser.newContext()).newPage();
    page.failed = [];
    const fail = url => /amcharts4/.test(url) || page.failed.push(url); // amCharts 4 has no script build to serve
    page.on('requestfailed', request => request.failure().errorText === 'net::ERR_ABORTED' || fail(request.url()));
    page.on('response', response => response.status() >= 400 && fail(response.url()));
    page.on('pageerror', error => page.failed.push(error.message));
    await page.goto(app + pathname);
    return page;
}

async function login(username, page) {
    page = page || await open('/Login');
    if (!page.url().endsWith('/Login')) await page.goto(app + '/Login');
    await page.fill('[name=username]', username);
    await page.fill('[name=password]', users[username].password);
    await page.click('button[type=submit]');
    await page.waitForURL(app + '/Home');
    return page;
}

test('the head gives the page its title, description, styles and scripts', async () => {
    const page = await login('operator');
    assert.strictEqual(await page.title(), setting('AppName'));
    assert.strictEqual(await page.getAttribute('meta[name=description]', 'content'), setting('AppDesc'));
    assert.deepStrictEqual(await page.evaluate(() => [$.fn.jquery, typeof $.cookie, typeof $.connection.hub.stop]), ['2.2.4', 'function', 'function']);
    assert.deepStrictEqual(page.failed, []);
});

test('a theme saved in localStorage replaces the #theme stylesheet', async () => {
    const page = await login('operator');
    await page.evaluate(() => localStorage.theme = 'default');
    const [stylesheet] = await Promise.all([page.waitForResponse(/colors\/default\.css$/), page.reload()]);
    assert.strictEqual(stylesheet.status(), 200);
    assert.strictEqual(await page.getAttribute('#theme', 'href'), '../Content/css/colors/default.css');
});

test('the full-screen button hides the footer, and shows it again', async () => {
    const page = await login('operator');
    await page.click('.btn_fullscreen');
    await page.waitForFunction(() => document.fullscreenElement);
    assert.strictEqual(await page.isHidden('footer'), true);
    await page.click('.btn_fullscreen');
    await page.waitForFunction(() => !document.fullscreenElement);
    assert.strictEqual(await page.isVisible('footer'), true);
});

test('the signed-in header, footer, photo and watermark are the user\'s', async () => {
    for (const [username, user] of Object.entries(users)) {
        const page = await login(username);
        assert.strictEqual(await page.textContent('.sesnama'), user.NAMA);
        assert.strictEqual(await page.textContent('.sesnamadpn'), user.NAMADPN);
        assert.strictEqual(await page.textContent('.nmapp'), user.APPNAME);
        assert.strictEqual(await page.getAttribute('.sesfoto', 'src'), `${sso}/UserContent/FotoUser/${user.FOTO || 'default_male.png'}`);
        assert.strictEqual(await page.getAttribute('#headlogo', 'src'), `${sso}/UserContent/LogoApp/IntegraAgent.png`);
        assert.strictEqual(await page.textContent('footer'), `${user.APPNAME}V.1.0_build_2020.03.04 \u00a9 ${user.NMINST} ${user.APPYEAR}  developed by ${user.DEVBY}`);
        assert.deepStrictEqual(await page.$$eval('.watermark', images => images.map(image => image.getAttribute('src'))), user.WATERMARK ? [`${sso}/${user.WATERMARK}`] : []);
        assert.deepStrictEqual(page.failed, []);
    }
    const page = await login('operator');
    await page.evaluate(() => localStorage.judulmenu = 'Tarik Data');
    await page.reload();
    assert.strictEqual(await page.title(), 'Tarik Data');
});

test('logout keeps the *_colvis keys, clears the rest and the token, and lands on Login', async () => {
    const page = await login('operator');
    await page.evaluate(() => localStorage.tabel_colvis = '[1,2]');
    await page.click('.btn_logout');
    await page.waitForURL(app + '/Login');
    assert.deepStrictEqual(await page.evaluate(() => Object.assign({}, localStorage)), { tabel_colvis: '[1,2]' });
    assert.deepStrictEqual((await page.context().cookies()).filter(cookie => cookie.name == 't'), []);
});

test('with no token the session-expired prompt sends the user to Login', async () => {
    const page = await open('/Home');
    assert.strictEqual(await page.textContent('.swal2-title'), 'Sesi Telah Habis!');
    await page.click('.swal2-confirm');
    await page.waitForURL(app + '/Login');
});

test('login: a wrong password shows the refusal and stays on Login', async () => {
    const page = await open('/Login');
    await page.fill('[name=username]', 'operator');
    await page.fill('[name=password]', 'salah');
    await page.click('button[type=submit]');
    await page.waitForSelector('#pesanlogin:not(.hidden)');
    assert.strictEqual(await page.textContent('#pesanlogin'), 'Username atau password salah');
    assert.strictEqual(page.url(), app + '/Login');
});

test('the one-click update installs the newer build\'s package, or tells why it failed', async () => {
    const installed = path.join(src, 'App_Data', 'build-2020.05.01.txt');
    try {
        const page = await login('admin');
        await page.click('.btn-auto-update', { timeout: 10000 });
        await page.click('.swal2-confirm');
        await page.waitForSelector('.swal2-success');
        assert.match(await page.textContent('.swal2-content'), /2020\.05\.01/);
        assert.ok(fs.existsSync(installed));
        await page.click('.swal2-confirm');
        await page.waitForURL(app + '/Login');

        await login('admin', page);
        await page.evaluate(() => localStorage.APPVER = 'Agent_2030.01.01');
        await page.reload();
        await page.click('.btn-auto-update', { timeout: 10000 });
        await page.click('.swal2-confirm');
        await page.waitForSelector('.swal2-error');
        assert.strictEqual(await page.textContent('.swal2-title'), 'Update Gagal');
        assert.match(await page.textContent('.swal2-content'), /404/);
    } finally {
        fs.rmSync(installed, { force: true });
    }
});

test('a page listed in schedule.json shows its schedule in a popover, others none', async () => {
    try {
        fs.writeFileSync(schedule, '[{"URL":"Home","time":"08:00","interval":"60"}]');
        let page = await login('operator');
        assert.match(await page.textContent('.popover-content', { timeout: 5000 }), /jam 08:00 diulang setiap 60 menit/);
        fs.writeFileSync(schedule, '[{"URL":"Login","time":"08:00","interval":"60"}]');
        page = await login('operator');
        await page.waitForTimeout(1500);
        assert.strictEqual(await page.isHidden('#schedulerinfo'), true);
        assert.strictEqual(await page.$('.popover'), null);
    } finally {
        fs.writeFileSync(schedule, '[]\n');
    }
});

test('the page helpers keep their rules', async () => {
    const page = await login('operator');
    const results = await page.evaluate(async () => {
        $('body').append('<div id="drag" style="width:50px;height:50px;overflow:scroll"><div style="width:500px;height:500px"></div></div><table id="tabel"></table>');
        $('#drag').attachDragger();
        $('#drag').trigger($.Event('mousedown', { clientX: 100, clientY: 100 })).trigger($.Event('mousemove', { clientX: 90, clientY: 95 }));
        $('#tabel').DataTable({ data: [[1]], columns: [{ title: 'A' }] });
        DT_destroy('#tabel');
        const order = [];
        await new Promise(done => {
            $.ajax({ url: '../Home?satu', queue: true, success: () => order.push('satu') });
            $.ajax({ url: '../Home?dua', queue: true, success: () => { order.push('dua'); done(); } });
            order.push($.ajaxQueue.length);
        });
        const calls = [];
        const delayed = delay(value => calls.push(value), 50);
        delayed(1);
        delayed(2);
        await new Promise(done => setTimeout(done, 150));
        return {
            getParByName: [getParByName('a', 'http://x/?a=1+%262&b'), getParByName('b', 'http://x/?a=1&b'), getParByName('c', 'http://x/?a=1')],
            isJson: [isJson('{"a":1}'), isJson('{a:1}')],
            is2dArray: [is2dArray([[1]]), is2dArray([1]), is2dArray([])],
            check_if_nested: [check_if_nested([{ a: 1, b: { c: 2 } }]), check_if_nested([{ a: '[]' }]), check_if_nested([{ a: 1 }])],
            find_in_object: find_in_object([{ a: 1, b: 2 }, { a: 1, b: 3 }, { a: 2, b: 3 }], { a: 1, b: 3 }),
            unique: unique([1, 2, 1, 3, 2]),
            attachDragger: [$('#drag').scrollLeft(), $('#drag').scrollTop()],
            DT_destroy: [$.fn.dataTable.isDataTable('#tabel'), $('#tabel').html()],
            queue: order,
            delay: calls,
            formatRp: [formatRp(1234567.5), formatRp('1234567.89')]
        };
    });
    assert.deepStrictEqual(results, {
        getParByName: ['1 &2', '', null],
        isJson: [true, false],
        is2dArray: [true, false, false],
        check_if_nested: [true, true, false],
        find_in_object: [{ a: 1, b: 3 }],
        unique: [1, 2, 3],
        attachDragger: [10, 5],
        DT_destroy: [false, ''],
        queue: [2, 'satu', 'dua'],
        delay: [2],
        formatRp: ['1,234,567.50', '1,234,567.00']
    });
});
